using System;
using MideRel.DownloadableContent.Data;

namespace MideRel.DownloadableContent.Interfaces
{
    public interface IDlcManager
    {
        bool IsBundleCached(BundleDownloadParams downloadParams);

        int GetBundlePackage<T>(BundleDownloadParams downloadParams, Action<T> callback, bool shouldRenewCache, bool useCache)
            where T : AbstractBundlePackage;

        float GetProgressByRequestId(int requestId);
    }
}
