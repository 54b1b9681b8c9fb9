/*
 * Promotional navigation button that shows and hides through an animator bool and keeps its button
 * interactable only while shown. It carries two timers: a ShopTimer for plain countdowns and a
 * StopWatchCustomFormat for special offers. Each initializer turns its own timer on and the other
 * one off. DestroyOnEndOfTimer ties the button's lifetime to the special-offer timer's End event,
 * and DestroySelf unhooks that handler before destroying the GameObject.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.NavButtons {
    public class PromotionalNavButtonView : View {

        #region Constatns

        private const string IS_VISIBLE_ANIMATION_PARAM_NAME = "IsVisible";

        #endregion
        
        #region Unity Editor properities

        [SerializeField] private ShopTimer _buttonTimer;
        [SerializeField] private StopWatchCustomFormat _timer;
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Animator _animator;
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private UnityEngine.UI.Button _promoIconButton;

        #endregion
        
        #region Private members
       
        /// <summary>
        /// Starts true, so the first Show call made with a sprite assigned plays the show
        /// animation.
        /// </summary>
        private bool _isHidden = true;

        #endregion

        #region Events

        public event Action ButtonClicked;

        #endregion

        #region Methods

        public void DestroySelf() {
            _timer.End -= DestroySelf;
            Destroy(gameObject);
        }

        public void SetImage(Sprite sprite) {
            _buttonImage.sprite = sprite;
        }

        public void Show() {
            // Nothing is shown while no sprite is assigned, and a repeated Show is ignored until
            // Hide resets _isHidden.
            if (!_isHidden || _buttonImage.sprite == null) {
                return;
            }
            _animator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, true);
            _isHidden = false;
            
            EnableButton();
        }

        public void HideTimers() {
            _timer.gameObject.SetActive(false);
            _buttonTimer.gameObject.SetActive(false);
        }

        public void Hide(){
            // Hide tests the image's own active flag rather than _isHidden, so it can run again
            // while already hidden. It also does nothing when no sprite is set.
            if (!_buttonImage.gameObject.activeSelf || _buttonImage.sprite == null) {
                return;
            }
            _animator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, false);
            _isHidden = true;

            DisableButton();
        }

        public void DisableButton() {
            _promoIconButton.interactable = false;
        }

        public void EnableButton() {
            _promoIconButton.interactable = true;
        }

        public void InitializeTimer(int remainingTimeInSeconds) {
            _timer.gameObject.SetActive(false);
            _buttonTimer.gameObject.SetActive(true);
            
            _buttonTimer.Initialize(remainingTimeInSeconds);
            _buttonTimer.Show();
        }
        
        public void InitializeSpecialOfferTimer(int remainingSeconds) {
            _buttonTimer.gameObject.SetActive(false);
            _timer.gameObject.SetActive(true);

            // A zero or negative remaining time stops the stopwatch instead of starting it.
            if (remainingSeconds > 0) {
                _timer.StartTimer(remainingSeconds);
            }
            else {
                _timer.Stop();
            }
        }

        public void TurnOff() {
            _animator.enabled = false;
            gameObject.SetActive(false);
        }

        public void ButtonClickedHandler() {
            ButtonClicked.SafeInvoke();
        }

        public void SetPosition(Vector2 position) {
            _rectTransform.anchoredPosition = position;
        }

        /// <summary>
        /// Only the image's raycast target changes here; the Button's interactable flag is set
        /// separately by EnableButton and DisableButton.
        /// </summary>
        public void SetInteractable(bool isInteractable) {
            _buttonImage.raycastTarget = isInteractable;
        }

        public void DestroyOnEndOfTimer() {
            // Removing the handler before adding it keeps a single End handler even when this
            // method is called more than once.
            _timer.End -= DestroySelf;
            _timer.End += DestroySelf;
        }

        #endregion
    }
}
