/*
 * Holds only the material and prefab of a pirate avatar's character bundle. This is the package
 * type the remote manager requests for character prefabs.
 */
using UnityEngine;
using MideRel.DownloadableContent.Data;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarCharacterPrefabPackage : AbstractBundlePackage
    {
        #region Public API

        [BundleMember("pirate_avatar_material")]
        public Material PirateCharacterMaterial { get; set; }

        [BundleMember("pirate_avatar_prefab")]
        public Object PirateCharacterPrefab { get; set; }

        #endregion
    }
}
