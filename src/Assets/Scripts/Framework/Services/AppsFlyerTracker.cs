/*
 * Sends analytics events to the AppsFlyer manager from JellyServiceLocator and drops them while
 * that manager is not initialized. Plain events go out as rich events with an empty value
 * dictionary.
 */
using System.Collections.Generic;
using MideRel;

namespace PirateKings.Framework.Services
{
    public class AppsFlyerTracker : UserTrackerBase
    {
        #region c'tor

        public AppsFlyerTracker()
        {
            
        }

        #endregion
        #region ./base impl


        protected override void SendRichEvent(string eventName, Dictionary<string, string> values)
        {
            // Events raised before initialization are discarded here, not queued for later.
            if (!JellyServiceLocator.AppsFlyerManager.IsInitialized)
                return;

            JellyServiceLocator.AppsFlyerManager.TrackRichEvent(eventName, values);
        }

        protected override void SendEvent(string eventName)
        {
            SendRichEvent(eventName, new Dictionary<string, string>());
        }

        #endregion

    }
}
