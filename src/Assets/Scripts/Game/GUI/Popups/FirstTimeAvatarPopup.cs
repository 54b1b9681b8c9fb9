/*
 * Shows a modal popup that runs a caller-supplied callback when dismissed. Show stores the payload
 * and makes the popup modal. Claiming or closing invokes the callback, drops the payload, clears
 * modal state and destroys the popup.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.GUI.Popups.Base;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups
{
    public class FirstTimeAvatarPayload
    {
        public FirstTimeAvatarPayload(Action callback)
        {
            Callback = callback;
        }

        public Action Callback { get; private set; }
    }

    public class FirstTimeAvatarPopup : AbstractPopup
    {
        private FirstTimeAvatarPayload _firstTimeAvatarPayload;
        public override void Show(object data)
        {
            // The cast throws InvalidCastException if data is not a FirstTimeAvatarPayload.
            _firstTimeAvatarPayload = (FirstTimeAvatarPayload)data;
            JellyServiceLocator.InputManager.SetModal(gameObject);
        }

        public void ButtonGuiClaim()
        {
            _firstTimeAvatarPayload.Callback.SafeInvoke();
            _firstTimeAvatarPayload = null;
            JellyServiceLocator.InputManager.ClearModal();
            Destroy(gameObject);
        }

        protected override bool Close()
        {
            // Closing takes the claim path, so the callback runs whichever way the popup is
            // dismissed.
            ButtonGuiClaim();
            return true;
        }
    }
}
