using System;
using System.Collections.Generic;

namespace MideRel.Appsflyer
{
    public interface IAppsflyerManager
    {
        bool IsInitialized { get; }

        string AppsflyerId { get; }

        void ProcessConversionData(Action<AppsflyerConversionData> callback);

        void TrackRichEvent(string eventName, Dictionary<string, string> eventValues);
    }
}
