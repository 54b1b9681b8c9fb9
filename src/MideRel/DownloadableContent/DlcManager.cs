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
            return Caching.IsVersionCached(BuildUrl(downloadParams), downloadParams.BundleVersion);
        }

        /// <summary>
        /// Gets a bundle through Unity's cache, which keeps each version on disk: a cached version loads from there, another is
        /// downloaded and kept. With useCache the package is populated from the bundle; without it the bundle is only brought
        /// into the cache. A new version renews the cache by itself, so shouldRenewCache asks for nothing more.
        /// </summary>
        public int GetBundlePackage<T>(BundleDownloadParams downloadParams, Action<T> callback, bool shouldRenewCache, bool useCache)
            where T : AbstractBundlePackage
        {
            int requestId = ++_lastRequestId;
            _progressByRequestId[requestId] = 0f;
            JBMonoHelper.HelperGameObject.StartCoroutine(DownloadPackage(requestId, downloadParams, callback, useCache));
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

        private IEnumerator DownloadPackage<T>(int requestId, BundleDownloadParams downloadParams, Action<T> callback, bool useCache)
            where T : AbstractBundlePackage
        {
            var package = Activator.CreateInstance<T>();
            package.OriginalRequestId = requestId;
            string url = BuildUrl(downloadParams);
            float timeout = downloadParams.TimeoutSecs > 0f ? downloadParams.TimeoutSecs : RequestTimeoutSecs;
            AssetBundle assetBundle = null;
            for (int attempt = 0; attempt <= MaxRetryCount && assetBundle == null; attempt++)
            {
                var www = WWW.LoadFromCacheOrDownload(url, downloadParams.BundleVersion);
                float deadline = Time.realtimeSinceStartup + timeout;
                while (!www.isDone && Time.realtimeSinceStartup < deadline)
                {
                    _progressByRequestId[requestId] = www.progress;
                    yield return null;
                }

                package.IsTimedout = !www.isDone;
                package.Error = package.IsTimedout ? "Request timed out" : www.error;
                if (string.IsNullOrEmpty(package.Error))
                {
                    assetBundle = www.assetBundle;
                    package.Error = assetBundle == null ? "Received data is not an asset bundle" : null;
                }

                www.Dispose();
            }

            if (assetBundle != null)
            {
                if (useCache)
                {
                    yield return package.PopulatePackage(assetBundle);
                }

                assetBundle.Unload(false);
                package.IsDownloadedSuccessfully = true;
            }

            _progressByRequestId[requestId] = 1f;
            callback.SafeInvoke(package);
        }

        #endregion
    }
}
