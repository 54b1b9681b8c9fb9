/*
 * Shows the state of a double-hit powerup: a wait-for-attack indicator while it is active, a
 * countdown with a disabled watch-video button during cooldown, or the watch-video button once the
 * cooldown is over. The view re-renders itself when the powerup is deactivated. During cooldown it
 * ticks once per second through the coroutine service. When no incentive videos are available, it
 * switches to a not-available state. OnDisable removes both subscriptions.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Framework.Helpers;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups
{
    public class DoubleHitPowerupView : View
    {
        [SerializeField]
        private GameObject _waitForAttackIndicator;

        [SerializeField]
        private GameObject _availabiltyIndicator;

        [SerializeField]
        private TextMeshProUGUI _availableInText;

        [SerializeField]
        private GameObject _watchVideoButton;

        [SerializeField]
        private GameObject _watchVideoDisabledButton;

        [SerializeField]
        private GameObject _powerupNotAvailable;

        [SerializeField]
        private GameObject _icon;

        private DoubleHitPowerup _data;

        public event Action OnWatchButtonClick;

        public GameObject Icon => _icon;

        public void WatchVideoButtonClicked()
        {
            OnWatchButtonClick.SafeInvoke();
        }

        public void SetPowerup(DoubleHitPowerup data)
        {
            _data = data;

            data.Deactivated -= ResetPowerupView;
            // Removing before adding keeps one handler when SetPowerup runs repeatedly, including
            // through ResetPowerupView.
            data.Deactivated += ResetPowerupView;

            _waitForAttackIndicator.SetActive(data.IsActive);

            _powerupNotAvailable.SetActive(false);

            // Cooldown applies only while the powerup is inactive. For example, inactive with
            // RemainingSeconds 30 shows the disabled button and countdown, while inactive with 0
            // shows the watch button.
            var videosInCooldown = _data.RemainingSeconds > 0 && !data.IsActive;

            var videoWatchAvailable = !data.IsActive && !videosInCooldown;

            _watchVideoButton.SetActive(videoWatchAvailable);

            _watchVideoDisabledButton.SetActive(videosInCooldown);

            _availabiltyIndicator.SetActive(videosInCooldown);

            // The countdown text is first written on the next tick, not here.
            if (videosInCooldown)
            {
                JellyServiceLocator.CoroutineService.EachSecond -= OnEachSecond;
                JellyServiceLocator.CoroutineService.EachSecond += OnEachSecond;
            }

            // This runs after the button states are set, so a missing video can override them with
            // the not-available state.
            if (!_data.IsActive)
            {
                CheckIfVideoAvailable();
            }
        }

        public void ResetPowerupView()
        {
            // Re-renders from the stored data; this is the handler for the powerup's Deactivated
            // event.
            SetPowerup(_data);
        }

        private void MakePowerupUnavailable()
        {
            _watchVideoButton.SetActive(false);
            _availabiltyIndicator.SetActive(false);
            _powerupNotAvailable.SetActive(true);
            _watchVideoDisabledButton.SetActive(true);
        }

        private void CheckIfVideoAvailable()
        {
            if (!JellyServiceLocator.IncentiveManager.IsVideosAvailable)
            {
                MakePowerupUnavailable();
            }
        }

        private void OnEachSecond()
        {
            // When the cooldown ends, the watch button comes back and the tick handler
            // unsubscribes itself; otherwise the remaining time is shown formatted.
            if (_data.RemainingSeconds <= 0)
            {
                _availabiltyIndicator.SetActive(false);
                _watchVideoButton.gameObject.SetActive(true);
                _watchVideoButton.SetActive(true);
                _watchVideoDisabledButton.SetActive(false);
                JellyServiceLocator.CoroutineService.EachSecond -= OnEachSecond;
            }
            else
            {
                _availableInText.text = TimersTimeDefaultFormatHelper.GetFormatedTime(_data.RemainingSeconds);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            JellyServiceLocator.CoroutineService.EachSecond -= OnEachSecond;
            if (_data != null)
            {
                _data.Deactivated -= ResetPowerupView;
            }
        }
    }
}
