using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Each platform implements banner creation, loading, visibility and cleanup behind this
    /// interface.
    /// </summary>
    internal interface IGoogleMobileAdsBannerClient
    {
        // Creates a Banner view with the given parameters.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Tells the Banner view to load the ad with the given ad request.
        void LoadAd(AdRequest request);

        // Shows the banner view.
        void ShowBannerView();

        // Hides the banner view.
        void HideBannerView();

        // Destroys Banner view.
        void DestroyBannerView();
    }
}
