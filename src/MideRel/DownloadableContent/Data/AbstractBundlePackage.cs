using System.Collections;
using System.Reflection;
using UnityEngine;

namespace MideRel.DownloadableContent.Data
{
    public abstract class AbstractBundlePackage
    {
        #region Public Properties

        public int OriginalRequestId { get; internal set; }

        public bool IsDownloadedSuccessfully { get; internal set; }

        public bool IsTimedout { get; internal set; }

        public string Error { get; internal set; }

        #endregion

        #region Public Methods

        public virtual IEnumerator PopulatePackage(AssetBundle assetBundle)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                string assetName = GetAssetName(property);
                if (string.IsNullOrEmpty(assetName))
                {
                    continue;
                }

                property.SetValue(this, assetBundle.LoadAsset(assetName, property.PropertyType), null);
                yield return null;
            }
        }

        #endregion

        #region Protected Methods

        protected string GetAssetName(PropertyInfo property)
        {
            var attribute = (BundleMemberAttribute)System.Attribute.GetCustomAttribute(property, typeof(BundleMemberAttribute));
            return attribute == null ? null : attribute.AssetName;
        }

        #endregion
    }
}
