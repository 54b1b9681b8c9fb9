using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace MideRel.Appsflyer.ConversionDataProvider
{
    public class AppsflyerConversionDataProvider : MonoBehaviour
    {
        public event Action<AppsflyerConversionData> ConversionDataReceived;

        private string _devKey;
        private string _appId;

        public string AppsflyerId
        {
            get { return AppsFlyer.getAppsFlyerId(); }
        }

        public static AppsflyerConversionDataProvider Create(string devKey, string appId)
        {
            var providerObject = new GameObject(typeof(AppsflyerConversionDataProvider).Name);
            DontDestroyOnLoad(providerObject);
            var provider = providerObject.AddComponent<AppsflyerConversionDataProvider>();
            provider._devKey = devKey;
            provider._appId = appId;
            return provider;
        }

        public void Initialize()
        {
            AppsFlyer.setAppsFlyerKey(_devKey);
            AppsFlyer.setAppID(_appId);
            AppsFlyer.init(_devKey, name);
            AppsFlyer.trackAppLaunch();
        }

        public void RequestConversionData()
        {
            AppsFlyer.loadConversionData(name);
        }

        public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            AppsFlyer.trackRichEvent(eventName, eventValues);
        }

        private void didReceiveConversionData(string conversionData)
        {
            ConversionDataReceived.SafeInvoke(new AppsflyerConversionData(conversionData, null));
        }

        private void didReceiveConversionDataWithError(string error)
        {
            ConversionDataReceived.SafeInvoke(new AppsflyerConversionData(null, error));
        }
    }
}
