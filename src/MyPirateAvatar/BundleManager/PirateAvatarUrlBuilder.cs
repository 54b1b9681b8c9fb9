/*
 * Builds the download address of an avatar asset bundle by filling a format string with the server
 * URL, a folder prefix for the running Unity platform and the bundle name. The format and the five
 * prefixes are fixed at construction, and BuildUrl asks GetPlatformPrefix for the prefix on every
 * call, so the platform is read each time a URL is built.
 */
using MideRel.DownloadableContent.Interfaces;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager {

    public class PirateAvatarUrlBuilder : IDlcUrlBuilder {

        private readonly string _bundlesUrlFormat;
        private readonly string _androidPrefix;
        private readonly string _iosPrefix;
        private readonly string _webGlPrefix;
        private readonly string _webPlayerPrefix;
        private readonly string _windowsStandalonePrefix;

        public PirateAvatarUrlBuilder(string bundlesUrlFormat, string androidPrefix,
            string iosPrefix, string webGlPrefix, string webPlayerPrefix, string windowsStandalonePrefix) {

            _bundlesUrlFormat = bundlesUrlFormat;
            _androidPrefix = androidPrefix;
            _iosPrefix = iosPrefix;
            _webGlPrefix = webGlPrefix;
            _webPlayerPrefix = webPlayerPrefix;
            _windowsStandalonePrefix = windowsStandalonePrefix;
        }

        public string BuildUrl(string serverUrl, string bundleName, int bundleVersion) {
            // Placeholder {0} takes the server URL, {1} the platform prefix and {2} the bundle
            // name. For example, the format "{0}/b/{1}/{2}.unity3d" with server "srv", prefix
            // "ios" and name "hat" gives "srv/b/ios/hat.unity3d".
            string url = string.Format(_bundlesUrlFormat, serverUrl, GetPlatformPrefix(), bundleName);
            return url;
        }

        private string GetPlatformPrefix() {
            // Application.platform is the player the game is running on, so an editor session
            // reports an editor platform rather than the build target.
            switch (Application.platform) {
                case RuntimePlatform.Android: {
                        return _androidPrefix;
                    }
                case RuntimePlatform.IPhonePlayer: {
                        return _iosPrefix;
                    }
                case RuntimePlatform.WebGLPlayer: {
                        return _webGlPrefix;
                    }
                case RuntimePlatform.WindowsWebPlayer: {
                        return _webPlayerPrefix;
                    }
                case RuntimePlatform.WindowsPlayer: {
                        return _windowsStandalonePrefix;
                    }
                // Any platform not listed above, including the editor and macOS or Linux players,
                // gets the Android prefix.
                default: {
                        return _androidPrefix;
                    }
            }
        }
    }
}
