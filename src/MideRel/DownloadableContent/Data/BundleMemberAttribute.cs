using System;

namespace MideRel.DownloadableContent.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BundleMemberAttribute : Attribute
    {
        public BundleMemberAttribute(string assetName)
        {
            AssetName = assetName;
        }

        public string AssetName { get; private set; }
    }
}
