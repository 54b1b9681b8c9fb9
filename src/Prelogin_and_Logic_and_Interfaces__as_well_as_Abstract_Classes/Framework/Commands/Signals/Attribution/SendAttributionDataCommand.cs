/*
 * Waits for AppsFlyer conversion data and first records the AppsFlyer id as an analytics super
 * property. On error it logs an initialization failure and fails the command. Otherwise it logs
 * the raw attribution to analytics, sends it to the server with the numeric build version and the
 * id, and releases the command.
 */
using MideRel.Appsflyer;
using PirateKings.Framework.Services;
using strange.extensions.command.impl;

namespace PirateKings.Framework.Signals.Attribution
{
    public class SendAttributionDataCommand : Command
    {
        [Inject]
        public IAppsflyerManager AppsFlyer { get; set; }
        
        public SendAttributionDataCommand()
        {
        }
        
        public override void Execute()
        {
            // Retain comes before the request, so the command stays alive even if the callback
            // runs immediately.
            Retain();
            AppsFlyer.ProcessConversionData(ProcessAppsFlyerDataData);
        }
        
        private void ProcessAppsFlyerDataData(AppsflyerConversionData data)
        {
            // This runs before the error check, so the id is recorded even when the conversion
            // data reports an error.
            SetSetAppsFlyerId();
            
            if (data.IsError)
            {
                var error = string.Format(">>> AppsFlyer | initialization error: {0}", data.Error);
                Debugger.Log(error, Debugger.LogLevelType.Error);
                
                CrashlyticsCustomLogsManager.LogAppsFlyerInitializeFailure(error);
                
                Fail();
                return;
            }

            var str = string.Format(">>> AppsFlyer | Attribution data received: [{0}]", data.RawConversionData);
            Debugger.Log(str);

            AnalyticsManager.LogPlayerAttribution(data.RawConversionData);
            MideRel.JellyServiceLocator.CkmClient.SetAttributionData(MideRel.JellyServiceLocator.GameConfig.BuildGameVersionNumeric, AppsFlyer.AppsflyerId, data.RawConversionData);

            Release();
        }

        private void SetSetAppsFlyerId()
        {
            // An empty id leaves any existing super property unchanged.
            if (string.IsNullOrEmpty(AppsFlyer.AppsflyerId))
                return;
            
            var appsFlyerKey = AnalyticsManager.PlayerData.Ads_AppsFlyerId.ToString();
            // An existing entry is updated in place; otherwise a new one is added, so the key
            // appears only once.
            if (AnalyticsManager.SuperProperties.ContainsKey(appsFlyerKey))
                AnalyticsManager.SuperProperties[appsFlyerKey] = AppsFlyer.AppsflyerId;
            else
                AnalyticsManager.SuperProperties.Add(appsFlyerKey, AppsFlyer.AppsflyerId);
        }
    }
}
