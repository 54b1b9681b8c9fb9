/*
 * Adds island data to the abstract island package. After the base population fills the tagged
 * members, from either a downloaded bundle or local resources, the text of the data asset is
 * parsed as JSON into IslandData.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public class IslandItemsBundlePackage : AbstractIslandBundlePackage {

        [BundleMember("data")]
        public TextAsset IslandDataJson { get; set; }

        public IslandData IslandData { get; set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(base.PopulatePackage(assetBundle));

            // Parsing runs as its own coroutine, and its callback stores the result.
            // IslandDataJson must already be set by the base step, so this waits for that
            // coroutine first.
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandData>(IslandDataJson.text,
                (data) =>
                {
                    IslandData = data;
                }));
        }

        public override IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(base.PopulatePackageFromLocalResources(islandLevel));

            yield return JellyServiceLocator.CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandData>(IslandDataJson.text,
                (data) =>
                {
                    IslandData = data;
                }));
        }
    }
}
