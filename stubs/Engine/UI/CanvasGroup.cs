// Stand-in for the Unity engine: UnityEngine.CanvasGroup (kept with the UI stand-ins). The value is held.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] bool m_BlocksRaycasts = true;

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}
	}
}
