// Stand-in for the Unity engine: the UnityEngine.SceneManagement namespace, which the scripts import and do
// not use (the host builds the one scene through Engine.LoadScene).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
