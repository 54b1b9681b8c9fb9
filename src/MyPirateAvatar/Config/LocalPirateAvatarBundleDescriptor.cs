/*
 * Lists the avatar bundles that ship inside the build and looks them up by avatar id. Each
 * descriptor is filled from Unity serialized fields set in the inspector and exposed read-only.
 * The MonoBehaviour turns its descriptor array into an id-keyed dictionary in Awake, so lookups
 * made before Awake find nothing. An unknown id yields false from IsAvatarLocal, null from
 * GetDescriptorById and -1 from GetAvatarVersion.
 */
using System;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Config {

    [Serializable]
    public class LocalPirateAvatarBundleDescriptor {

        [SerializeField]
        private string _avatarId;

        [SerializeField]
        private int _assetBundleVersion;

        [SerializeField]
        private Sprite _pirateInBucketSprite;

        [SerializeField]
        private string _resourcesSubFolder;

        public int AssetBundleVersion {
            get {
                return _assetBundleVersion;
            }
        }

        public string AvatarId {
            get {
                return _avatarId;
            }
        }

        public string ResourcesSubFolder {
            get {
                return _resourcesSubFolder;
            }
        }

        public Sprite PirateInBucketSprite {
            get {
                return _pirateInBucketSprite;
            }
        }
    }

    public class PirateAvatarLocalAssetBundleProviderConfig : MonoBehaviour {

        [SerializeField]
        private LocalPirateAvatarBundleDescriptor[] _localPirateAvatars;

        /// <summary>
        /// Filled once in Awake from _localPirateAvatars and not changed afterwards.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, LocalPirateAvatarBundleDescriptor>
            _avatarIdToDescriptor = new System.Collections.Generic.Dictionary<string, LocalPirateAvatarBundleDescriptor>();

        void Awake() {
            InitializeByIdDictionary();
        }

        private void InitializeByIdDictionary() {
            foreach (LocalPirateAvatarBundleDescriptor descriptor in _localPirateAvatars) {
                // Dictionary.Add throws on a repeated avatar id, which stops the loop and leaves
                // later descriptors out of the map; a null id also throws.
                _avatarIdToDescriptor.Add(descriptor.AvatarId, descriptor);
            }
        }

        public bool IsAvatarLocal(string avatarId) {
            return _avatarIdToDescriptor.ContainsKey(avatarId);
        }

        public int GetAvatarVersion(string avatarId) {
            LocalPirateAvatarBundleDescriptor descriptor = GetDescriptorById(avatarId);

            if (null == descriptor) {
                // -1 is what callers get for an avatar that has no local bundle.
                return -1;
            }

            return descriptor.AssetBundleVersion;
        }

        public LocalPirateAvatarBundleDescriptor GetDescriptorById(string avatarId) {
            LocalPirateAvatarBundleDescriptor descriptor = null;
            // TryGetValue leaves descriptor null when the id is absent, so a miss returns null
            // instead of throwing. A null id still throws ArgumentNullException.
            _avatarIdToDescriptor.TryGetValue(avatarId, out descriptor);
            return descriptor;
        }
    }
}
