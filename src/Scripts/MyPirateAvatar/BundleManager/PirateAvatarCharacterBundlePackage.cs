/*
 * Holds the assets of a pirate avatar's full character bundle: the parts atlas texture, the
 * material, the Spine animation controller object and the prefab. Each property is tagged with a
 * BundleMember key, and the key strings must stay exactly as written.
 */
using UnityEngine;
using MideRel.DownloadableContent.Data;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarCharacterBundlePackage : AbstractBundlePackage
    {
        #region Public API

        [BundleMember("pirarte_avatar_parts_atlas")]
        public Texture2D PirateCharacterTexture { get; set; }

        [BundleMember("pirate_avatar_material")]
        public Material PirateCharacterMaterial { get; set; }

        [BundleMember("pirate_avatar_animation_controller")]
        public Object PirateCharacterSpineAnimationController { get; set; }

        [BundleMember("pirate_avatar_prefab")]
        public Object PirateCharacterPrefab { get; set; }

        #endregion
    }
}
