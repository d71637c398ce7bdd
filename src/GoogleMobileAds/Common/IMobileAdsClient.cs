namespace GoogleMobileAds.Common
{
    // Defines an interface for a single point of access to the MobileAds class.
    public interface IMobileAdsClient
    {
        // Initializes the Google Mobile Ads SDK.
        void Initialize(string appId);

        // Sets the volume of all video ads played. 
        void SetApplicationVolume(float volume);

        // Sets whether to mute or unmute all app audio by default for video ads.
        void SetApplicationMuted(bool muted);

        // Sets whether the app expects its views to be paused on backgrounding.
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
