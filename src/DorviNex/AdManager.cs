using UnityEngine.Advertisements;
using FensaTra;

namespace DorviNex
{
    /// <summary>
    /// The game's ads through Unity Ads: a rewarded video and a skippable interstitial.
    /// </summary>
    public class AdManager : Singleton<AdManager>
    {
        private const string VideoPlacement = "rewardedVideo";
        private const string InterstitialPlacement = "video";

        public bool IsVideoReady()
        {
            return Advertisement.IsReady(VideoPlacement);
        }

        // The result goes to options.resultCallback
        public void ShowAdVideo(ShowOptions options)
        {
            Advertisement.Show(VideoPlacement, options);
        }

        public bool IsInterstitialReady()
        {
            return Advertisement.IsReady(InterstitialPlacement);
        }

        public void ShowInterstitial()
        {
            Advertisement.Show(InterstitialPlacement, new ShowOptions());
        }
    }
}
