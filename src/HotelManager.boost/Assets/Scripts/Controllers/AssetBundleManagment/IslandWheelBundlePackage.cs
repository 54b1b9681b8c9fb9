/*
 * Island package carrying two wheel textures, a decal sheet and a skin, each bound to its bundle
 * asset name.
 */
using MideRel.DownloadableContent.Data;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandWheelBundlePackage : AbstractIslandBundlePackage
    {
        [BundleMember("decals")]
        public Texture2D WheelDecals { get; set; }

        [BundleMember("wheel")]
        public Texture2D WheelSkin { get; set; }
    }
}
