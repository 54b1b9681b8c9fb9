/*
 * Extends the island items package with a ground texture and a level object. After the inherited
 * population, whether from a bundle or from local resources, it pulls the tk2d sprite collection
 * component off that object into IslandItemsSprites.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandBundlePackage : IslandItemsBundlePackage
    {
        [BundleMember("ground")]
        public Texture2D IslandSkin { get; set; }

        [BundleMember("Level")]
        public GameObject IslandItemsSpritesGameObject { get; set; }

        public tk2dSpriteCollectionData IslandItemsSprites { get; set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(base.PopulatePackage(assetBundle));

            // Runs only after the base coroutine finishes, because the base step must already have
            // filled IslandItemsSpritesGameObject.
            IslandItemsSprites = IslandItemsSpritesGameObject.GetComponent<tk2dSpriteCollectionData>();
        }

        public override IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(base.PopulatePackageFromLocalResources(islandLevel));

            IslandItemsSprites = IslandItemsSpritesGameObject.GetComponent<tk2dSpriteCollectionData>();
        }
    }
}
