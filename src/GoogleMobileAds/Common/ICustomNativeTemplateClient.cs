using System.Collections.Generic;

using UnityEngine;

namespace GoogleMobileAds.Common
{
    // Defines an interface for all clients capable of making native custom ad template requests.
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Image assets come back as raw bytes, looked up by asset name.
        /// </summary>
        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
