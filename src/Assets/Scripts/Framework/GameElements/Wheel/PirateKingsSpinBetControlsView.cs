/*
 * View for the wheel's bet controls: it shows the current bet value, swaps between the enabled and
 * disabled views, and swaps the two bet buttons with locked placeholders. From Start until
 * OnDestroy it listens to each button's touch event, plays the plus/minus sound, and raises
 * IncreaseBetRequest or DecreaseBetRequest for whoever handles the bet change. The view never
 * changes the value it shows; a new value only comes in through SetSpinBetMultiplier.
 */
using System;
using MideRel.Extensions;
using TMPro;
using UnityEngine;
using strange.extensions.mediation.impl;
using RSG;

namespace PirateKings.Framework.GameElements
{
    public class PirateKingsSpinBetControlsView : View, IPirateKingsSpinBetControls
    {
		public event Action IncreaseBetRequest;
		public event Action DecreaseBetRequest;

        [SerializeField]
        private GameObject _betControlsEnabledView;
        [SerializeField]
        private GameObject _betControlsDisabledView;

        [SerializeField]
        private TextMeshPro _betValueLabel;

        [SerializeField]
        private PirateKingsSpinBetButton _increaseBetButton;
        [SerializeField]
        private PirateKingsSpinBetButton _decreaseBetButton;

        [SerializeField]
        private GameObject _increaseBetButtonLocked;
        [SerializeField]
        private GameObject _decreaseBetButtonLocked;

        protected override void Start()
        {
            base.Start();
            Subscribe();
        }

        protected override void OnDestroy()
        {
            Unsubscribe();
            base.OnDestroy();
        }

        /// <summary>
        /// Writes the number into the label and returns an already resolved promise, so anything
        /// chained on it runs at once.
        /// </summary>
        public IPromise SetSpinBetMultiplier(int spinBet, bool withEffect)
        {
            _betValueLabel.text = spinBet.ToString();
            return Promise.Resolved();
        }

        public void EnableBetControls()
        {
            _betControlsEnabledView.SetActive(true);
            _betControlsDisabledView.SetActive(false);
        }

        public void DisableBetControls()
        {
            _betControlsDisabledView.SetActive(true);
            _betControlsEnabledView.SetActive(false);
        }

        public void LockBetControls()
        {
            _increaseBetButton.gameObject.SetActive(false);
            _decreaseBetButton.gameObject.SetActive(false);

            _increaseBetButtonLocked.gameObject.SetActive(true);
            _decreaseBetButtonLocked.gameObject.SetActive(true);

            _increaseBetButton.Lock();
            _decreaseBetButton.Lock();
        }

        /// <summary>
        /// The real buttons are reactivated before Unlock is called, so their OnEnable has rebuilt
        /// the animator state callbacks by the time the UnlockButton trigger is set. The callback
        /// on leaving ButtonUnlocked is what clears IsLocked.
        /// </summary>
        public void UnlockBetControls()
        {
            _increaseBetButtonLocked.gameObject.SetActive(false);
            _decreaseBetButtonLocked.gameObject.SetActive(false);

            _increaseBetButton.gameObject.SetActive(true);
            _decreaseBetButton.gameObject.SetActive(true);

            _increaseBetButton.Unlock();
            _decreaseBetButton.Unlock();
        }

        public void OnIncreaseBetButtonPressed()
		{
	        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelBetMultiplierPlusMinusButton, false, 0f, 1f);
            IncreaseBetRequest.SafeInvoke();
		}

		public void OnDecreaseBetButtonPressed()
		{
	        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelBetMultiplierPlusMinusButton, false, 0f, 1f);
            DecreaseBetRequest.SafeInvoke();
		}

		/// <summary>
		/// Unsubscribe runs first so a repeated Subscribe cannot attach the handlers twice;
		/// removing a handler that was never added does nothing.
		/// </summary>
		private void Subscribe()
		{
            Unsubscribe();

            _increaseBetButton.OnTouchEvent += OnIncreaseBetButtonPressed;
            _decreaseBetButton.OnTouchEvent += OnDecreaseBetButtonPressed;
		}

		private void Unsubscribe()
		{
            _increaseBetButton.OnTouchEvent -= OnIncreaseBetButtonPressed;
            _decreaseBetButton.OnTouchEvent -= OnDecreaseBetButtonPressed;
		}
	}
}
