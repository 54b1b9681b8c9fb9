/*
 * Base for popups that close on the Android back action. Start subscribes Close to the input
 * manager's close-popup event, and OnDestroy unsubscribes it and then raises OnDestroyed with
 * true. Close destroys the GameObject and returns true.
 */
using System;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Popups.Base
{
    public abstract class AbstractPopup : MonoBehaviour
    {
        public event Action<bool> OnDestroyed;

        public abstract void Show(object data);

        /// <summary>
        /// Subclasses that override Start must call this base method, or the back action will not
        /// reach Close.
        /// </summary>
        public virtual void Start()
        {
            RegisterToOnBackClicked();
        }

        private AndroidInputManager AndroidInput
        {
            get
            {
                return JellyServiceLocator.AndroidInput;
            }
        }

        protected virtual bool Close()
        {
            Destroy(gameObject);
            return true;
        }

        protected virtual void OnDestroy()
        {
            UnRegisterFromOnBackClicked();
            InvokeOnDestroyed(true);
        }

        protected void InvokeOnDestroyed(bool closeUguiDarkBackground)
        {
            OnDestroyed.SafeInvoke(closeUguiDarkBackground);
        }

        protected void RegisterToOnBackClicked()
        {
            AndroidInput.OnClosePopup += Close;
        }

        protected void UnRegisterFromOnBackClicked()
        {
            AndroidInput.OnClosePopup -= Close;
        }

    }
}
