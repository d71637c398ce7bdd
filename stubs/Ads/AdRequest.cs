// Stand-in for the Google Mobile Ads SDK: only the types that IAdLoaderClient names. No ad is
// requested or shown.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
