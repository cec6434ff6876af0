// Stand-in for Unity Ads (UnityEngine.Advertisements): always ready; a shown ad is recorded and
// its result callback gets Finished on the next frame, as when the player has watched it to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ServiceLog.Add("ads", "show " + placementId);
			if (options != null && options.resultCallback != null)
				new GameObject("AdPlayback").AddComponent<AdPlayback>().callback = options.resultCallback;
		}
	}

	// Ends the shown ad on the frame after Show.
	internal class AdPlayback : MonoBehaviour
	{
		internal Action<ShowResult> callback;

		void Update()
		{
			Destroy(gameObject);
			Action<ShowResult> done = callback;
			callback = null;
			if (done != null) done(ShowResult.Finished);
		}
	}
}
