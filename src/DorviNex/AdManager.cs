using UnityEngine.Advertisements;

namespace DorviNex
{
    /// <summary>
    /// The game's ads through Unity Ads: a rewarded video and a skippable interstitial.
    /// </summary>
    public class AdManager
    {
        private const string VideoPlacement = "rewardedVideo";
        private const string InterstitialPlacement = "video";

        private static AdManager _instance;
        public static AdManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdManager();
                }
                return _instance;
            }
        }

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
