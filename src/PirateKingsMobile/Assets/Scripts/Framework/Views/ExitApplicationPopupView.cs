/*
 * Runs an exit confirmation popup with play, exit and close buttons. Start hooks the fade-in
 * behaviour of the Animator that RequireComponent guarantees, so PopupShow fires when the fade-in
 * state ends. Play and Exit raise their own events, while close goes through the base
 * CloseClicked. The three button objects are exposed as GameObjects.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    [RequireComponent(typeof(Animator))]
    public class ExitApplicationPopupView : BasePopupView
    {
        #region Event related fields

        public event Action PlayClick;

        public event Action ExitClick;

        #endregion

        #region UGUI handlers

        protected override void Start()
        {
            base.Start();
            _animator = base.GetComponent<Animator>();
            // If the Animator's controller has no PopupFadeInBehaviour, GetBehaviour returns null
            // and the next line throws.
            PopupFadeInBehaviour fadeInDialog = _animator.GetBehaviour<PopupFadeInBehaviour>();
            fadeInDialog.FadeInStateExit.AddListener(OnDialogFadeInEnded);
        }

        private void OnDialogFadeInEnded()
        {
            this.ReportPopupShown();
        }

        public void OnPlayClick()
        {
            PlayClick.SafeInvoke();
        }

        public void OnExitClick()
        {
            ExitClick.SafeInvoke();
        }

        public void OnCloseClick()
        {
            ReportCloseClicked();
        }

        #endregion

        #region View content

        [SerializeField] private GameObject _exitButton;

        public GameObject ExitButton
        {
            get { return _exitButton; }
        }
		
        [SerializeField] private GameObject _playButton;

        public GameObject PlayButon
        {
            get { return _playButton; }
        }
		
        [SerializeField] private GameObject _closeButton;

        public GameObject CloseButton
        {
            get { return _closeButton; }
        }
        Animator _animator;

        #endregion
    }
}
