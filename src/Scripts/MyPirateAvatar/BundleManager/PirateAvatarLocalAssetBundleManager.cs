/*
 * Serves pirate avatar assets that ship inside the game's Resources folders, using the same
 * package-and-callback shape as downloaded bundles. Each load method gets the avatar's descriptor
 * from the config, caching it per id. It then builds a package from assets loaded by name under
 * the descriptor's subfolder and passes it to the callback through SafeInvoke. Every package is
 * marked as downloaded successfully. The version arguments play no part in loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.Config;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarLocalAssetBundleManager : IPirateAvatarLocalAssetBundleManager
    {
        #region Fields

        /// <summary>
        /// Constant id returned by every load and stamped on icons packages, so it does not tell
        /// one request from another.
        /// </summary>
        private const Int32 LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID = 1;

        private readonly PirateAvatarLocalAssetBundleProviderConfig _config;

        /// <summary>
        /// Descriptors already fetched from the config, keyed by avatar id; entries are only ever
        /// added, never removed, for the manager's lifetime.
        /// </summary>
        private readonly IDictionary<String, LocalPirateAvatarBundleDescriptor> _loadedDescriptors;

        #endregion

        #region Construction

        public PirateAvatarLocalAssetBundleManager(PirateAvatarLocalAssetBundleProviderConfig config)
        {
            _config = config;
            _loadedDescriptors = new Dictionary<String, LocalPirateAvatarBundleDescriptor>();
        }

        #endregion

        #region IPirateAvatarLocalAssetBundleManager

        /// <summary>
        /// Answers true for any id and version without consulting the config or the descriptor
        /// cache.
        /// </summary>
        public Boolean IsPirateAvatarIconsAssetsCached(String avatarId, Int32 iconsBundleVersion)
        {
            return true;
        }

        public Int32 LoadPirateAvatarIconsAssets(String avatarId, Int32 iconsBundleVersion, Action<PirateAvatarIconsBundlePackage> callback)
        {
            LocalPirateAvatarBundleDescriptor descriptor = LoadAvatarDescriptor(avatarId);

            // The icons builder does not set the local flag, so it is marked here before the
            // callback receives the package.
            PirateAvatarIconsBundlePackage package = CreateIconsPackageFromDescriptor(descriptor);
            package.IsLocalBundle = true;

            callback.SafeInvoke(package);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        public Int32 LoadPirateAvatarStandPose(String avatarId, Int32 iconsBundleVersion, Action<PirateAvatarStandPosePackage> callback)
        {
            LocalPirateAvatarBundleDescriptor descriptor = LoadAvatarDescriptor(avatarId);

            PirateAvatarStandPosePackage package = CreateStandPosePackageFromDescriptor(descriptor);

            callback.SafeInvoke(package);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        public Int32 LoadPirateAvatarCharacterPrefab(String avatarId, Int32 characterBundleVersion, Action<PirateAvatarCharacterPrefabPackage> callback)
        {
            LocalPirateAvatarBundleDescriptor descriptor = LoadAvatarDescriptor(avatarId);

            PirateAvatarCharacterPrefabPackage package = CreateCharacterPrefabPackageFromDescriptor(descriptor);

            callback.SafeInvoke(package);

            return LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID;
        }

        /// <summary>
        /// An avatar is preloadable exactly when the config lists it as local; its version also
        /// comes from the config, not from the descriptor.
        /// </summary>
        public Boolean IsPreloadable(String avatarId)
        {
            return _config.IsAvatarLocal(avatarId);
        }

        public Int32 GetVersionOfPreloadable(String avatarId)
        {
            return _config.GetAvatarVersion(avatarId);
        }

        #endregion

        #region Private API

        /// <summary>
        /// OriginalRequestId is set only on this package type; the bucket sprite is taken straight
        /// from the descriptor rather than loaded by name.
        /// </summary>
        private PirateAvatarIconsBundlePackage CreateIconsPackageFromDescriptor(LocalPirateAvatarBundleDescriptor descriptor)
        {
            PirateAvatarIconsBundlePackage package = new PirateAvatarIconsBundlePackage
            {
                OriginalRequestId = LOCAL_ASSET_BUNDLE_LOADING_REQUEST_ID,
                PirateFaceTexture = LoadFaceTexture(descriptor),
                PirateFlagTexture = LoadFlagTexture(descriptor),
                LocalPirateInBucketSprite = descriptor.PirateInBucketSprite,
                IsDownloadedSuccessfully = true
            };

            return package;
        }

        private PirateAvatarStandPosePackage CreateStandPosePackageFromDescriptor(LocalPirateAvatarBundleDescriptor descriptor)
        {
            PirateAvatarStandPosePackage package = new PirateAvatarStandPosePackage
            {
                IsDownloadedSuccessfully = true,
                PirateStandPoseSprite = LoadStandPoseSprite(descriptor)
            };

            return package;
        }

        private PirateAvatarCharacterPrefabPackage CreateCharacterPrefabPackageFromDescriptor(LocalPirateAvatarBundleDescriptor descriptor)
        {
            // Prefab and material are loaded separately, so each prefab package carries its own
            // fresh material copy even when the prefab asset is the same.
            PirateAvatarCharacterPrefabPackage package = new PirateAvatarCharacterPrefabPackage
            {
                IsDownloadedSuccessfully = true,
                PirateCharacterPrefab = LoadCharacterPrefab(descriptor),
                PirateCharacterMaterial = LoadAvatarMaterial(descriptor)
            };

            return package;
        }

        /// <summary>
        /// Returns the cached descriptor for the id, or on first request fetches it from the config
        /// and caches it; checking ContainsKey before Add keeps Add from throwing on a repeated id.
        /// </summary>
        private LocalPirateAvatarBundleDescriptor LoadAvatarDescriptor(String avatarId)
        {
            if (IsAvatarDescriptorLoaded(avatarId))
            {
                return _loadedDescriptors[avatarId];
            }

            LocalPirateAvatarBundleDescriptor descriptor = _config.GetDescriptorById(avatarId);
            _loadedDescriptors.Add(avatarId, descriptor);

            return descriptor;
        }

        private Boolean IsAvatarDescriptorLoaded(String avatarId)
        {
            return _loadedDescriptors.ContainsKey(avatarId);
        }

        /// <summary>
        /// Each loader joins the descriptor's subfolder with a fixed asset name; Resources.Load
        /// takes that path relative to a Resources folder, without a file extension, and returns
        /// null when no asset of the requested type is found there.
        /// </summary>
        private Texture2D LoadFaceTexture(LocalPirateAvatarBundleDescriptor descriptor)
        {
            String resourceFileName = Path.Combine(descriptor.ResourcesSubFolder, "pirate_avatar_face");
            Texture2D texture = Resources.Load<Texture2D>(resourceFileName);

            return texture;
        }

        private Texture2D LoadFlagTexture(LocalPirateAvatarBundleDescriptor descriptor)
        {
            String resourceFileName = Path.Combine(descriptor.ResourcesSubFolder, "pirate_avatar_flag");
            Texture2D texture = Resources.Load<Texture2D>(resourceFileName);

            return texture;
        }

        private Sprite LoadStandPoseSprite(LocalPirateAvatarBundleDescriptor descriptor)
        {
            String resourceFileName = Path.Combine(descriptor.ResourcesSubFolder, "pirate_avatar_stand");
            Sprite sprite = Resources.Load<Sprite>(resourceFileName);

            return sprite;
        }

        private GameObject LoadCharacterPrefab(LocalPirateAvatarBundleDescriptor descriptor)
        {
            String resourceFileName = Path.Combine(descriptor.ResourcesSubFolder, "pirate_avatar_prefab");
            GameObject prefab = Resources.Load<GameObject>(resourceFileName);

            return prefab;
        }

        private Material LoadAvatarMaterial(LocalPirateAvatarBundleDescriptor descriptor)
        {
            String resourceFileName = Path.Combine(descriptor.ResourcesSubFolder, "pirate_avatar_material");
            Material material = Resources.Load<Material>(resourceFileName);

            // Copies the loaded material so each call gets its own instance; changing one avatar's
            // material then leaves the shared asset and other avatars untouched.
            Material instanceOfMaterial = new Material(material);

            return instanceOfMaterial;
        }

        #endregion
    }
}
