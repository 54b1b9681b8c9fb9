/*
 * Holds an avatar's flag, face and in-bucket textures, each tagged with a BundleMember key, plus
 * two untagged properties for a local variant.
 */
using UnityEngine;
using MideRel.DownloadableContent.Data;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarIconsBundlePackage : AbstractBundlePackage
    {
        #region Public API

        [BundleMember("pirate_avatar_flag")]
        public Texture2D PirateFlagTexture { get; set; }

        [BundleMember("pirate_avatar_face")]
        public Texture2D PirateFaceTexture { get; set; }

        [BundleMember("pirate_avatar_in_bucket")]
        public Texture2D PirateInBucketTexture { get; set; }

        /// <summary>
        /// Unlike the three textures above, this property and the sprite below carry no
        /// BundleMember tag.
        /// </summary>
        public bool IsLocalBundle { get; set; }

        public Sprite LocalPirateInBucketSprite { get; set; }

        #endregion
    }
}
