/*
 * Exposes the game's build, server and key settings through one interface, with the Strange IoC
 * injector setting the two [Inject] properties. After injection, the [PostConstruct] method pulls
 * five configuration objects from ConfigManager and caches them in private fields. Nearly every
 * property just forwards to one of those cached objects, so none of them may be read before
 * Initialize has run. ConfigurationName is the exception: it reads the injected CurrentConfigData
 * directly.
 */
using System;
using MideRel.Appsflyer.Configuration;
using MideRel.Configuration;
using MideRel.Configuration.BuiltIn;
using MideRel.Configuration.Data;
using MideRel.Configuration.Interfaces;
using MideRel.FacebookAdvanced.Configuration;
using PirateKings.Config;
using strange.extensions.injector.api;
using UnityEngine;

namespace PirateKings.Framework.Helpers
{
    public class PirateKingsConfigurationManager : IPirateKingsConfigurationManager
    {
        [Inject]
        public ConfigurationSettingsData CurrentConfigData { get; set; }

        [Inject]
        public IConfigurationManager ConfigManager { get; set; }

        private ServersConfiguration _serversConfiguration;

        private AppsflyerConfiguration _appsflyerConfiguration;

        private KeysConfiguration _keysConfiguration;

        private FacebookConfiguration _facebookConfiguration;

        private BuildConfiguration _buildConfiguration;


        /// <summary>
        /// Runs after injection, so ConfigManager is already set; each configuration type is
        /// fetched once here and the same cached object is returned afterwards. If any lookup
        /// yields null, every property backed by that field throws NullReferenceException when
        /// read.
        /// </summary>
        [PostConstruct]
        public void Initialize()
        {
            _serversConfiguration = ConfigManager.GetConfiguration<ServersConfiguration>();
            _appsflyerConfiguration = ConfigManager.GetConfiguration<AppsflyerConfiguration>();
            _keysConfiguration = ConfigManager.GetConfiguration<KeysConfiguration>();
            _facebookConfiguration = ConfigManager.GetConfiguration<FacebookConfiguration>();
            _buildConfiguration = ConfigManager.GetConfiguration<BuildConfiguration>();
        }


        public string DebugLabel
        {
            get { return _buildConfiguration.DebugLabel; }
        }

        public string ConfigurationName
        {
            // Reads the injected deployment data rather than a cached configuration, so it works
            // even before Initialize.
            get { return CurrentConfigData.CurrentDeployment; }
        }

        public bool IsProduction
        {
            get { return _buildConfiguration.IsProduction; }
        }

        public bool IsAutomation
        {
            get { return _buildConfiguration.IsAutomation; }
        }

        public bool IsDevelopment
        {
            // Derived purely from IsProduction, so an automation build that is not production also
            // counts as development.
            get { return !IsProduction; }
        }

        public string PreloginDataAddress
        {
            get { return _serversConfiguration.PreloginDataAddress; }
        }

        public string AvatarBundlesAddress
        {
            get { return _serversConfiguration.AvatarBundlesAddress; }
        }

        public string IslandBundlesAddress
        {
            get { return _serversConfiguration.IslandBundlesAddress; }
        }

        public string DecalsBundlesAddress
        {
            get { return _serversConfiguration.DecalsBundlesAddress; }
        }

        public string PirateKingsServerAddress
        {
            get { return _serversConfiguration.ServerAddress; }
        }

        public string FacebookItemUrl
        {
            get { return _serversConfiguration.FacebookItemUrl; }
        }

        public string OpenGraphServerBaseAddress
        {
            get { return _serversConfiguration.OpenGraphServer; }
        }

        public string OpenGraphNamespace
        {
            get { return _keysConfiguration.OpenGraphNamespace; }
        }

        public string AppleId
        {
            get { return _buildConfiguration.AppleId; }
        }

        public string AndroidPublicKey
        {
            get { return _keysConfiguration.AndroidPublicKey; }
        }

        public string GpsAppId
        {
            get { return _keysConfiguration.GpsAppId; }
        }

        public string CloudAnalyticsAddress
        {
            get { return _serversConfiguration.CloudAnalyticsServer; }
        }

        public string BuildApplicationName
        {
            get
            {
                return _buildConfiguration.ProductName;
            }
        }

        public string BuildGameVersionFormatted
        {
            // Removes every dot from the bundle version, for example "1.12.3" becomes "1123"; a
            // null BundleVersion makes Replace throw.
            get { return BuildGameVersion.Replace(".", string.Empty); }
        }

        public int BuildGameVersionNumeric
        {
            // Parses the dot-free string, so "1.12.3" gives 1123. Convert.ToInt32 throws
            // FormatException if the version holds any non-digit character other than dots, and
            // OverflowException past int.MaxValue.
            get { return Convert.ToInt32(BuildGameVersionFormatted); }
        }

        public string BuildGameVersion
        {
            get { return _buildConfiguration.BundleVersion; }
        }

        public string DevelopmentBuildVersion
        {
            // Returns an empty string whatever the loaded configuration holds.
            get { return string.Empty; }
        }

        public string BuildBundleId
        {
            get { return _buildConfiguration.BundleId; }
        }

        public string BuildAndroidKeystore
        {
            get { return _buildConfiguration.AndroidKeystoreFilePath; }
        }

        public string BuildAndroidAlias
        {
            get { return _buildConfiguration.AndroidBuildAlias; }
        }

        public int BuildBundleVersionCode
        {
            // An integer read straight from the build configuration, separate from the string
            // BundleVersion behind BuildGameVersion.
            get { return _buildConfiguration.AndroidVersionCode; }
        }

        public string BuildGpsAppId
        {
            // Same source as GpsAppId, so both properties always return the same value.
            get { return _keysConfiguration.GpsAppId; }
        }

        public string AppsFlyerId
        {
            // Taken from the build configuration; the cached AppsflyerConfiguration is not read by
            // any property.
            get { return _buildConfiguration.AppsFlyerId; }
        }

        public string TournamentBundlesAddress
        {
            get { return _serversConfiguration.TournamentBundlesAddress; }
        }
    }
}
