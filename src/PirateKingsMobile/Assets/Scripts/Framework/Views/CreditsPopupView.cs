/*
 * Runs a credits popup that shows a version string and a key in an input field, and raises events
 * for close and link clicks. In Start it takes the Animator on the same object and subscribes to
 * the fade-in behaviour's FadeInStateExit, so PopupShow is raised only when the fade-in state is
 * left.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class CreditsPopupView : BasePopupView
    {
        private Animator _animator;
        #region Event related fields

        public event Action CloseClick;
        public event Action JaldeLiaLinkClicked;

        #endregion

        #region View configuration fields

        [SerializeField] private Text _gameVersionText;

        [SerializeField] private InputField _playerSecretKey;

        #endregion

        #region UGUI handlers

        protected override void Start()
        {
            base.Start();
            // Needs an Animator on this object whose controller includes a PopupFadeInBehaviour;
            // the next lines use both directly.
            _animator = base.GetComponent<Animator>();
            PopupFadeInBehaviour fadeInDialog = _animator.GetBehaviour<PopupFadeInBehaviour>();
            fadeInDialog.FadeInStateExit.AddListener(OnDialogFadeInEnded);
        }

        public void SetGameVersion(string version)
        {
            _gameVersionText.text = version;
        }

        public void SetPlayerSecretKey(string secretKey)
        {
            _playerSecretKey.text = secretKey;
        }

        private void OnDialogFadeInEnded()
        {
            this.ReportPopupShown();
        }

        /// <summary>
        /// Raises this class's own CloseClick, not the base CloseClicked, so listeners on the base
        /// event are not notified by this button.
        /// </summary>
        public void OnCloseClick()
        {
            CloseClick.SafeInvoke();
        }

        public void OnJaldeLiaLinkClick()
        {
            this.JaldeLiaLinkClicked.SafeInvoke();
        }
        
        public void OnPlayerSecretKeyClick()
        {
           
        }

        #endregion
    }
}
