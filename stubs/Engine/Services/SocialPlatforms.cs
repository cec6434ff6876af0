// Stand-in for the Unity engine: the namespace UnityEngine.SocialPlatforms, which the game imports
// without using anything from it.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
	}
}
