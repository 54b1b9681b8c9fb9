/*
 * Holds the settings for downloading avatar bundles from a server, in the shape the
 * PirateAvatarUrlBuilder constructor takes: a server address from the game config, a URL format
 * chosen by the production flag, and one folder prefix per platform. Only the address and the
 * format choice depend on runtime config; the prefixes are constants.
 */
using MideRel;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Config {

    public class PirateAvatarRemoteAssetBundleProviderConfig : MonoBehaviour {

        /// <summary>
        /// The placeholders are in the order BuildUrl fills them: server address, platform prefix,
        /// bundle name. The dev and prod formats differ only in the root folder.
        /// </summary>
        private const string REMOTE_ASSET_BUNDLES_DEV_URL_FORMAT = "{0}/DEV_Pirate_Avatars/unity_5_3/{1}/{2}.unity3d";
        private const string REMOTE_ASSET_BUNDLES_PROD_URL_FORMAT = "{0}/Pirate_Avatars/unity_5_3/{1}/{2}.unity3d";
        private const string ANDROID_PREFIX = "android";
        private const string IOS_PREFIX = "ios";
        private const string WEB_GL_PREFIX = "webgl";
        private const string WEB_PLAYER_PREFIX = "webplayer";
        private const string WINDOWS_STANDALONE_PREFIX = "windowsstandalone";

        public string PirateAvatarAssetBundlesAddress {
            get {
                return JellyServiceLocator.GameConfig.AvatarBundlesAddress;
            }
        }

        public string RemoteAssetBundlesUrlFormat {
            get {
                // The flag is read on every access, not cached, so each caller sees the config as
                // it is at that moment.
                if (JellyServiceLocator.GameConfig.IsProduction) {
                    return REMOTE_ASSET_BUNDLES_PROD_URL_FORMAT;
                }

                return REMOTE_ASSET_BUNDLES_DEV_URL_FORMAT;
            }
        }

        public string AndroidPrefix {
            get {
                return ANDROID_PREFIX;
            }
        }

        public string IosPrefix {
            get {
                return IOS_PREFIX;
            }
        }

        public string WebGlPrefix {
            get {
                return WEB_GL_PREFIX;
            }
        }

        public string WebPlayerPrefix {
            get {
                return WEB_PLAYER_PREFIX;
            }
        }

        public string WindowsStandalonePrefix {
            get {
                return WINDOWS_STANDALONE_PREFIX;
            }
        }
    }
}
