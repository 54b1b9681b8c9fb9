/*
 * Holds the single stand-pose sprite, which is loaded from an avatar's icons bundle.
 */
using UnityEngine;
using MideRel.DownloadableContent.Data;

namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public class PirateAvatarStandPosePackage : AbstractBundlePackage
    {
        #region Public API

        [BundleMember("pirate_avatar_stand")]
        public Sprite PirateStandPoseSprite { get; set; }

        #endregion
    }
}
