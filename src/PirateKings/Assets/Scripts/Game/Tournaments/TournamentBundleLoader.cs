/*
 * Downloads a tournament asset bundle through a DLC manager and turns it into
 * TournamentVisualData. The manager is built with this object as its URL builder, so the address
 * of each request comes from BuildUrl with a platform folder inserted. LoadTournamentAssets shares
 * one pending promise among callers, and it reports every failure by resolving with null instead
 * of rejecting. ClearData drops both the promise and the last good result.
 */
using System;
using UnityEngine;
using RSG;
using MideRel;
using MideRel.DownloadableContent.Interfaces;
using MideRel.DownloadableContent.Data;
using PirateKings.Framework.DataTypes;


namespace PirateKings.Game.Tournaments
{
    public class TournamentBundleLoader : ITournamentBundleLoader, IDlcUrlBuilder, IDisposable
    {
        private const float DEFAULT_TIMEOUT = 5.0f;
        private const string REMOTE_ASSET_BUNDLES_URL_FORMAT = "{0}{1}/{2}.unity3d";
        private const string ANDROID_PREFIX = "android";
        private const string IOS_PREFIX = "ios";
        private readonly IDlcManager _dlcManager;

        private Promise<TournamentVisualData> _loadTournamentAssetsPromise;

        public TournamentVisualData VisualData { get; private set; }

        public TournamentBundleLoader()
        {
            // Retries are switched off and each request times out after 5 seconds, so one failed
            // attempt is final until LoadTournamentAssets is called again.
            _dlcManager = new MideRel.DownloadableContent.DlcManager(this)
            {
                RequestTimeoutSecs = DEFAULT_TIMEOUT,
                MaxRetryCount = 0,
            };
        }

        public IPromise<TournamentVisualData> LoadTournamentAssets(string bundleName, int bundleVersion)
        {
            // While a download is pending, repeated calls get the same promise and start no second
            // request. Once the promise has settled, the next call starts a fresh download.
            if (_loadTournamentAssetsPromise != null &&
                   _loadTournamentAssetsPromise.CurState != PromiseState.Resolved &&
                   _loadTournamentAssetsPromise.CurState != PromiseState.Rejected )
            {
                return _loadTournamentAssetsPromise;
            }

            _loadTournamentAssetsPromise = new Promise<TournamentVisualData>();
            var args = CreateBundleDownloadParams(bundleName, bundleVersion);
            _dlcManager.GetBundlePackage(args, (TournamentAssetsPackage package) =>
            {
                // A timeout or download error resolves with null, so callers must null-check the
                // result. VisualData keeps its previous value in this case.
                if (package.IsTimedout || !string.IsNullOrEmpty(package.Error))
                {
                    var error = string.Format("Error downloading bundle [{0}], {1}", bundleName, package.Error);
                    UnityEngine.Debug.LogWarning(error);
                    _loadTournamentAssetsPromise.Resolve(null);
                }
                else
                {
                    var visualData = new TournamentVisualData(bundleName, package);
                    // A bundle that downloads but fails the validity check is also reported as
                    // null and is not stored in VisualData.
                    if (visualData.IsValid())
                    {
                        VisualData = visualData;
                        _loadTournamentAssetsPromise.Resolve(visualData);
                    }
                    else
                    {
                        var error = string.Format("Downloaded bundle [{0}] is invalid", bundleName);
                        UnityEngine.Debug.LogWarning(error);
                        _loadTournamentAssetsPromise.Resolve(null);
                    }
                }
            },
                shouldRenewCache: false,
                useCache: true);

            return _loadTournamentAssetsPromise;
        }

        /// <summary>
        /// The format adds no separator after serverUrl, so the base address must end with its own.
        /// For example, "S/" with bundle "spring" on iOS gives "S/ios/spring.unity3d".
        /// </summary>
        public string BuildUrl(string serverUrl, string bundleName, int bundleVersion)
        {
            string url = string.Format(REMOTE_ASSET_BUNDLES_URL_FORMAT, serverUrl, GetPlatformPrefix(), bundleName);
            return url;
        }

        /// <summary>
        /// Forgetting the promise means the next LoadTournamentAssets call starts a new download
        /// even if an earlier one is still pending.
        /// </summary>
        public void ClearData()
        {
            _loadTournamentAssetsPromise = null;
            VisualData = null;
        }

        /// <summary>
        /// Any platform other than Android or iPhone, such as the editor, falls back to the android
        /// folder.
        /// </summary>
        private string GetPlatformPrefix()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return ANDROID_PREFIX;

                case RuntimePlatform.IPhonePlayer:
                    return IOS_PREFIX;
            }

            return ANDROID_PREFIX;
        }

        private BundleDownloadParams CreateBundleDownloadParams(string bundleName, int bundleVersion)
        {
            // Only the download name is lowercased, so "Spring" and "spring" fetch the same
            // bundle. The original casing is still used in log messages and for
            // TournamentVisualData.
            return new BundleDownloadParams(JellyServiceLocator.GameConfig.TournamentBundlesAddress ,bundleName.ToLower(), bundleVersion,
                DEFAULT_TIMEOUT);
        }

        public void Dispose()
        {
        }
    }
}
