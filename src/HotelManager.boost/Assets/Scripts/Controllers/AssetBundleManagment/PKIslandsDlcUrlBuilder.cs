/*
 * Builds a download URL by joining the server address, a platform folder and the bundle name. The
 * folder returned is the Android one in every case.
 */
using MideRel.DownloadableContent.Interfaces;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment
{
    public class PKIslandsDlcUrlBuilder : IDlcUrlBuilder
    {
        private const string ANDROID_FOLDER = "Android/";

        private const string IOS_FOLDER = "iOS/";

        private const string WEBPLAYER_FOLDER = "WebPlayer/";

        private const string WIN_STANDALONE_FOLDER = "WindowsStandalone/";

        private const string WEBGL_FOLDER = "WebGL/";

        public string BuildUrl(string serverUrl, string bundleName, int bundleVersion) {
            string platformDirectory = GetPlatformDirectory();
            // No separator is added, so serverUrl needs its own trailing slash: a server ending in
            // / plus Android/ plus Island04.unity3d. The bundle version is not part of the URL.
            string url = string.Format("{0}{1}{2}", serverUrl, platformDirectory, bundleName);
            return url;
        }

        private string GetPlatformDirectory() {
            string platformDirectory = ANDROID_FOLDER;

            return platformDirectory;
        }
    }
}
