/*
 * Holds the map islands data from one bundle. After the base population fills the tagged members,
 * it takes the tk2d sprite collection off the map islands object and parses the names asset as
 * JSON into IslandNames. Both derived properties stay null until PopulatePackage has run.
 */
using System.Collections;
using MideRel;
using MideRel.DownloadableContent.Data;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages
{
    public class MapIslandsBundlePackage : AbstractBundlePackage
    {
        #region Bundle Members

        [BundleMember("Map Islands")]
        public GameObject MapIslandSpriteCollection { get; set; }

        [BundleMember("Names")]
        public TextAsset IslandNamesJson { get; set; }

        #endregion

        public tk2dSpriteCollectionData SpriteCollectionData { get; private set; }

        public IslandNames IslandNames { get; private set; }

        public override IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(base.PopulatePackage(assetBundle));

            SpriteCollectionData = MapIslandSpriteCollection.GetComponent<tk2dSpriteCollectionData>();

            // Waits for parsing to finish, so IslandNames is set by the time this coroutine ends.
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<IslandNames>(IslandNamesJson.text,
                data =>
                {
                    IslandNames = data;
                }));
        }
    }
}
