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
		public static bool isSupported { get { return true; } }

		public static bool isInitialized { get { return true; } }

		public static void Initialize(string gameId, bool testMode = false)
		{
			ServiceLog.Add("ads", "initialize " + gameId);
		}

		public static bool IsReady(string placementId = null)
		{
			return true;
		}

		public static void Show(ShowOptions options)
		{
			Show(null, options);
		}

		public static void Show(string placementId = null, ShowOptions options = null)
		{
			ServiceLog.Add("ads", "show " + (placementId ?? "default"));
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
