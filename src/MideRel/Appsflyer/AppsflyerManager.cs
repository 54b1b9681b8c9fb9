using System;
using System.Collections.Generic;
using MideRel.Appsflyer.ConversionDataProvider;
using MideRel.Extensions;

namespace MideRel.Appsflyer
{
    public class AppsflyerManager : IAppsflyerManager
    {
        private readonly AppsflyerConversionDataProvider _provider;
        private AppsflyerConversionData _conversionData;
        private Action<AppsflyerConversionData> _conversionDataCallbacks;

        public AppsflyerManager(AppsflyerConversionDataProvider provider)
        {
            _provider = provider;
            _provider.ConversionDataReceived += OnConversionDataReceived;
        }

        public bool IsInitialized { get; private set; }

        public string AppsflyerId
        {
            get { return _provider.AppsflyerId; }
        }

        public void Initialize()
        {
            _provider.Initialize();
            IsInitialized = true;
        }

        public void SendConversionDataRequest()
        {
            _provider.RequestConversionData();
        }

        public void ProcessConversionData(Action<AppsflyerConversionData> callback)
        {
            if (_conversionData != null)
            {
                callback.SafeInvoke(_conversionData);
                return;
            }

            _conversionDataCallbacks += callback;
        }

        public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            _provider.TrackRichEvent(eventName, eventValues);
        }

        private void OnConversionDataReceived(AppsflyerConversionData conversionData)
        {
            _conversionData = conversionData;
            Action<AppsflyerConversionData> callbacks = _conversionDataCallbacks;
            _conversionDataCallbacks = null;
            callbacks.SafeInvoke(conversionData);
        }
    }
}
