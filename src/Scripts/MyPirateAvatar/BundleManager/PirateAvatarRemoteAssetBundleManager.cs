/*
 * Requests pirate avatar asset bundles through two DlcManager instances and returns each request's
 * id, delivering the typed package to a callback. Bundle names come from the avatar id plus a
 * fixed suffix. Icons and the stand pose both read the "_icons" bundle, and the character prefab
 * reads the "_character" bundle. Icons go through the ordinary manager, while the stand pose and
 * character prefab go through the prioritized one. The same URL builder also backs the cache
 * check, so that check looks up the URL form the managers are configured with.
 */
using System;
using System.Collections.Generic;
using MideRel.DownloadableContent;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using PirateKings.Game.MyPirateAvatar.Config;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarRemoteAssetBundleManager : IPirateAvatarRemoteAssetBundleManager
    {
        #region Fields

        /// <summary>
        /// Passed as the timeout argument of every BundleDownloadParams built here.
        /// </summary>
        private const Int32 DEFAULT_DOWNLOADING_TIMEOUT = 30;

        /// <summary>
        /// Both managers are built from the same URL builder. This one serves only icon requests,
        /// which pass false as the third GetBundlePackage argument.
        /// </summary>
        private readonly IDlcManager _dlcManager;
        /// <summary>
        /// Serves stand-pose and character-prefab requests, which pass true as the third
        /// GetBundlePackage argument.
        /// </summary>
        private readonly IDlcManager _prioritizedDlcManager;
        private readonly String _assetBundlesServerBaseAddress;

        private IDictionary<String, Int32> _avatarsForDownload;
        private readonly IDlcUrlBuilder _pirateAvatarUrlBuilder;
  
        #endregion

        #region Construction

        /// <summary>
        /// Copies the server base address and builds one URL builder from the config's format and
        /// per-platform prefixes. Both DLC managers then share that builder.
        /// </summary>
        public PirateAvatarRemoteAssetBundleManager(PirateAvatarRemoteAssetBundleProviderConfig config)
        {
            _assetBundlesServerBaseAddress = config.PirateAvatarAssetBundlesAddress;
      
            _pirateAvatarUrlBuilder = new PirateAvatarUrlBuilder(config.RemoteAssetBundlesUrlFormat, 
                                                                 config.AndroidPrefix, 
                                                                 config.IosPrefix, 
                                                                 config.WebGlPrefix, 
                                                                 config.WebPlayerPrefix,
                                                                 config.WindowsStandalonePrefix);
            _dlcManager = new DlcManager(_pirateAvatarUrlBuilder);
            _prioritizedDlcManager = new DlcManager(_pirateAvatarUrlBuilder);
        }
    
        #endregion

        #region IPirateAvatarRemoteAssetBundleManager

        /// <summary>
        /// For avatarId "captain", this requests bundle "captain_icons" at the given version. It
        /// returns the id that the ordinary manager assigns to the request.
        /// </summary>
        public Int32 LoadPirateAvatarIconsAssets(String avatarId, Int32 iconsBundleVersion, Action<PirateAvatarIconsBundlePackage> callback)
        {
            String iconsBundleName = GetIconsAssetBundleName(avatarId);

            BundleDownloadParams iconsParams = new BundleDownloadParams(_assetBundlesServerBaseAddress,
                                                                        iconsBundleName,
                                                                        iconsBundleVersion,
                                                                        DEFAULT_DOWNLOADING_TIMEOUT,
                                                                        0u);

            Int32 requestId = _dlcManager.GetBundlePackage(iconsParams, callback, false, true);

            return requestId;
        }

        /// <summary>
        /// Uses the icons bundle name, so the stand sprite is read from the same "_icons" bundle as
        /// the icons package, with the version passed as iconsBundleVersion.
        /// </summary>
        public Int32 LoadPirateAvatarStandPose(String avatarId, Int32 iconsBundleVersion, Action<PirateAvatarStandPosePackage> callback)
        {
            String iconsBundleName = GetIconsAssetBundleName(avatarId);

            BundleDownloadParams iconsParams = new BundleDownloadParams(_assetBundlesServerBaseAddress,
                                                                        iconsBundleName,
                                                                        iconsBundleVersion,
                                                                        DEFAULT_DOWNLOADING_TIMEOUT,
                                                                        0u);

            Int32 requestId = _prioritizedDlcManager.GetBundlePackage(iconsParams, callback, true, true);

            return requestId;
        }

        /// <summary>
        /// For avatarId "captain", this requests "captain_character" through the prioritized
        /// manager and delivers only the material and prefab package.
        /// </summary>
        public Int32 LoadPirateAvatarCharacterPrefab(String avatarId, Int32 characterBundleVersion, Action<PirateAvatarCharacterPrefabPackage> callback)
        {
            String charactersBundleName = GetCharacterAssetBundleName(avatarId);

            BundleDownloadParams charactersParams = new BundleDownloadParams(_assetBundlesServerBaseAddress,
                                                                             charactersBundleName,
                                                                             characterBundleVersion,
                                                                             DEFAULT_DOWNLOADING_TIMEOUT,
                                                                             0u);

            Int32 requestId = _prioritizedDlcManager.GetBundlePackage(charactersParams, callback, true, true);

            return requestId;
        }

        /// <summary>
        /// Builds the icons bundle URL from the base address, the bundle name and the version. It
        /// then asks Unity's Caching whether that URL is stored at that same version, which lets
        /// callers check the cache before issuing a request.
        /// </summary>
        public Boolean IsPirateAvatarIconsAssetsCached(String avatarId, Int32 iconsBundleVersion)
        {
            String iconsBundleName = GetIconsAssetBundleName(avatarId);

            String fullNameUrl = _pirateAvatarUrlBuilder.BuildUrl(_assetBundlesServerBaseAddress,
                                                                  iconsBundleName,
                                                                  iconsBundleVersion);

            return Caching.IsVersionCached(fullNameUrl, iconsBundleVersion);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Yields "&lt;avatarId&gt;_character". For example, "captain" gives "captain_character".
        /// </summary>
        private String GetCharacterAssetBundleName(String avatarId)
        {
            return String.Format("{0}_{1}", avatarId, "character");
        }

        /// <summary>
        /// Yields "&lt;avatarId&gt;_icons". For example, "captain" gives "captain_icons".
        /// </summary>
        private String GetIconsAssetBundleName(String avatarId)
        {
            return String.Format("{0}_{1}", avatarId, "icons");
        }

        #endregion
    }
}
