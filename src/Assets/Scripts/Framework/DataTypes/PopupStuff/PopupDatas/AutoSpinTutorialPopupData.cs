/*
 * Popup data for the auto-spin tutorial, fixed at construction: lock state, unlock message,
 * ignition time and a close callback.
 */
using System;

namespace PirateKings.Framework.DataTypes
{
    public class AutoSpinTutorialPopupData : PopupData
    {
        public bool IsLocked { get; private set;}
        public string UnlockMessage { get; private set; }
        public int IgnitionTime { get; private set;}
        public Action CloseCallback { get; private set; }

        public AutoSpinTutorialPopupData(bool isLocked, string unlockMessage, int ignitionTime, Action closeCallback): base()
        {
            IsLocked = isLocked;
            UnlockMessage = unlockMessage;
            IgnitionTime = ignitionTime;
            CloseCallback = closeCallback;
        }
    }
}
