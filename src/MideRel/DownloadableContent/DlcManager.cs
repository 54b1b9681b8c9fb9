using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using MideRel.Extensions;
using MideRel.Utils;
using UnityEngine;

namespace MideRel.DownloadableContent
{
    public class DlcManager : IDlcManager
    {
        #region Private Fields

        private readonly IDlcUrlBuilder _urlBuilder;
        private readonly Dictionary<int, float> _progressByRequestId = new Dictionary<int, float>();
        private readonly Dictionary<string, byte[]> _cachedBundles = new Dictionary<string, byte[]>();
        private int _lastRequestId;

        #endregion

        #region Constructors

        public DlcManager(IDlcUrlBuilder urlBuilder)
        {
            _urlBuilder = urlBuilder;
            RequestTimeoutSecs = 30f;
            MaxRetryCount = 2;
        }

        #endregion

        #region Public Properties

        public float RequestTimeoutSecs { get; set; }

        public int MaxRetryCount { get; set; }

        #endregion

        #region Public Methods

        public bool IsBundleCached(BundleDownloadParams downloadParams)
        {
            string url = BuildUrl(downloadParams);
            return _cachedBundles.ContainsKey(CacheKey(downloadParams)) || Caching.IsVersionCached(url, downloadParams.BundleVersion);
        }

        public int GetBundlePackage<T>(BundleDownloadParams downloadParams, Action<T> callback, bool shouldRenewCache, bool useCache)
            where T : AbstractBundlePackage
        {
            int requestId = ++_lastRequestId;
            _progressByRequestId[requestId] = 0f;
            JBMonoHelper.HelperGameObject.StartCoroutine(DownloadPackage(requestId, downloadParams, callback, shouldRenewCache, useCache));
            return requestId;
        }

        public float GetProgressByRequestId(int requestId)
        {
            float progress;
            return _progressByRequestId.TryGetValue(requestId, out progress) ? progress : 0f;
        }

        #endregion

        #region Private Methods

        private string BuildUrl(BundleDownloadParams downloadParams)
        {
            downloadParams.Url = _urlBuilder.BuildUrl(downloadParams.ServerAddress, downloadParams.BundleName, downloadParams.BundleVersion);
            return downloadParams.Url;
        }

        private string CacheKey(BundleDownloadParams downloadParams)
        {
            return BuildUrl(downloadParams) + "#" + downloadParams.BundleVersion;
        }

        private IEnumerator DownloadPackage<T>(int requestId, BundleDownloadParams downloadParams, Action<T> callback, bool shouldRenewCache, bool useCache)
            where T : AbstractBundlePackage
        {
            var package = Activator.CreateInstance<T>();
            package.OriginalRequestId = requestId;
            string cacheKey = CacheKey(downloadParams);
            byte[] bundleBytes;
            if (shouldRenewCache || !useCache || !_cachedBundles.TryGetValue(cacheKey, out bundleBytes))
            {
                bundleBytes = null;
                float timeout = downloadParams.TimeoutSecs > 0f ? downloadParams.TimeoutSecs : RequestTimeoutSecs;
                for (int attempt = 0; attempt <= MaxRetryCount && bundleBytes == null; attempt++)
                {
                    var www = new WWW(downloadParams.Url);
                    float deadline = Time.realtimeSinceStartup + timeout;
                    while (!www.isDone && Time.realtimeSinceStartup < deadline)
                    {
                        yield return null;
                    }

                    package.IsTimedout = !www.isDone;
                    package.Error = package.IsTimedout ? "Request timed out" : www.error;
                    if (string.IsNullOrEmpty(package.Error))
                    {
                        bundleBytes = www.bytes;
                    }

                    www.Dispose();
                }

                if (bundleBytes != null && useCache)
                {
                    _cachedBundles[cacheKey] = bundleBytes;
                }
            }

            AssetBundle assetBundle = bundleBytes == null ? null : AssetBundle.LoadFromMemory(bundleBytes);
            if (assetBundle != null)
            {
                yield return package.PopulatePackage(assetBundle);
                assetBundle.Unload(false);
                package.IsDownloadedSuccessfully = true;
            }
            else if (bundleBytes != null)
            {
                package.Error = "Received data is not an asset bundle";
            }

            _progressByRequestId[requestId] = 1f;
            callback.SafeInvoke(package);
        }

        #endregion
    }
}
