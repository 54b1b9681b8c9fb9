/*
 * Fills the properties of island asset packages from the application's Resources folder as a
 * coroutine, one asset per property. PopulatePackageFromLocalResources walks the public properties
 * of the runtime subclass and asks GetAssetName for each one's asset name. It turns that name into
 * a path through the template map below, loads the asset asynchronously with the property's type,
 * and writes the loaded object back into the property by reflection.
 */
using System.Collections;
using System.Reflection;
using MideRel.DownloadableContent.Data;
using MideRel.Extensions;
using MideRel.Logs;
using UnityEngine;

namespace PirateKings.AssetBundleManagment.IslandAssetBundlePackages
{
    public abstract class AbstractIslandBundlePackage : AbstractBundlePackage
    {
        #region Asset Properties Name Constants
        /// <summary>
        /// Asset names used as keys of the path map; a property whose asset name is not one of
        /// these makes the map lookup throw, outside the try block below.
        /// </summary>
        protected const string ISLAND_ITEMS_SPRITES = "Level";
        protected const string ISLAND_SKIN = "ground";
        protected const string ISLAND_DATA_JSON = "data";
        protected const string WHEEL_DECALS = "decals";
        protected const string WHEEL_SKIN = "wheel";
        #endregion

        #region Constant formats for asset local paths.
        /// <summary>
        /// Path templates under Resources where {0} is the island level and every occurrence is
        /// replaced; for level 3 the items template gives Sprite Collections/Islands/Level 3
        /// Data/Level 3.
        /// </summary>
        private const string ISLAND_ITEMS_UNFORMATTED = "Sprite Collections/Islands/Level {0} Data/Level {0}";
        private const string ISLAND_SKIN_UNFORMATTED = "Island skins/island_ground_{0}";
        private const string ISLAND_DATA_UNFORMATTED = "Island data/Level {0}";
        private const string WHEEL_DECALS_UNFORMATTED = "Wheel top decals/wheel_{0}_top_decal";
        private const string WHEEL_SKIN_UNFORMATTED = "Wheel Skins/skin_{0}";
        #endregion

        #region Assets Name to Local Asset Path dictionary
    /// <summary>
    /// Map of assets property names and local paths to the asset location within application assets.
    /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, string> _propertyToAssetLocalPathMap = new System.Collections.Generic.Dictionary<string, string>()
        {
            {ISLAND_ITEMS_SPRITES,  ISLAND_ITEMS_UNFORMATTED},
            {ISLAND_SKIN,           ISLAND_SKIN_UNFORMATTED},
            {ISLAND_DATA_JSON,      ISLAND_DATA_UNFORMATTED},
            {WHEEL_DECALS,          WHEEL_DECALS_UNFORMATTED},
            {WHEEL_SKIN,            WHEEL_SKIN_UNFORMATTED}
        };

        #endregion


        /// <summary>
        /// Loads assets to the package members from local asset paths stored within <see cref="_propertyToAssetLocalPathMap"/> dictionary.
        /// </summary>
        /// <param name="islandLevel">Island level of island being requested.</param>
        /// <returns>Asynchronous operation coroutine.</returns>
        public virtual IEnumerator PopulatePackageFromLocalResources(int islandLevel)
        {

            // GetType returns the concrete subclass, so the public properties of that subclass are
            // the ones scanned.
            System.Type type = this.GetType();
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo property in properties)
            {
                string assetName = GetAssetName(property);
                // Properties for which GetAssetName gives null or empty are left untouched.
                if (assetName.IsNullOrEmpty())
                {
                    continue;
                }

                string assetUnformattedLocalPath = _propertyToAssetLocalPathMap[assetName];
                string formattedLocalPath = string.Format(assetUnformattedLocalPath, islandLevel);

                ResourceRequest request = Resources.LoadAsync(formattedLocalPath, property.PropertyType);

                // Waits for the load to complete before moving to the next property, so assets
                // load one after another.
                yield return request;

                try
                {
                    // A missing asset leaves request.asset null, and null is then written into the
                    // property; an assignment that fails is only logged, and the loop moves on to
                    // the next property.
                    type.InvokeMember(property.Name,
                        BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance, System.Type.DefaultBinder, this,
                        new object[] { request.asset });
                }
                catch (System.Exception e)
                {
                    JellyLog.Log("Failed to set member.\n" + e, LogLevelType.Log);
                }
            }
        }
    }
}
