/*
 * Drives the power-up indicator button. It keeps a carousel of active timed power-ups and cycles
 * through them, showing each one's remaining time, with a default button image as a fallback
 * entry. On register it subscribes to each power-up's Activated event, to the view's click and
 * switch-period events, and to the wheel's spin start and finish. It then seeds the carousel from
 * timed power-ups that are already active and displays the first entry. An activation adds a
 * power-up and watches its Stopped event, and a stop removes it; both redisplay and restart the
 * view's switch timer. The button cannot be used while the wheel spins, and clicking it opens the
 * power-up store popup.
 */
namespace PirateKings.Framework.Mediators
{
    using Assets.Scripts.Framework.DataTypes.Powerups;
    using DataTypes;
    using Framework.Services;
    using MideRel;
    using Managers.Analytics;
    using strange.extensions.mediation.impl;
    using UnityEngine;
    using Views;
    using powerupsPowerupType = Assets.Scripts.Framework.DataTypes.Powerups.PowerupType;

    public class PowerupsIndicatorMediator : Mediator
    {
        /// <summary>
        /// Holds the types of active timed power-ups in display order; MoveNext returns the next
        /// item, which may be the default entry.
        /// </summary>
        private Assets.Scripts.Framework.DataTypes.Powerups.PowerupsCarousel _powerupsCarousel;

        [Inject]
        public PowerupsIndicatorView View { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IPowerupManager PowerupsManager { get; set; }

        [Inject]
        public PowerupIconsData PowerupsIcons { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();

            this._powerupsCarousel = new PowerupsCarousel();

            this.SubscribeOnPowerupsStoreEvents();
            this.SubscribeOnViewEvents();
            this.SubscribeToWheelEvents();
            this.LoadActivePowerups();
            this.SetInitialState();
        }

        public override void OnRemove()
        {
            base.OnRemove();

            this.UnsubscribeFromViewEvents();
            this.UnsubscribeFromPowerupsStoreEvents();
            this.UnsubscribeFromWheelEvents();
        }

        private void SubscribeToWheelEvents()
        {
            // Each event is removed before it is added, so registering again leaves one handler
            // per event.
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd += OnWheelSpinStarted;

            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnd;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnWheelSpinEnd;
        }

        private void UnsubscribeFromWheelEvents()
        {
            // The wheel singleton can be null at teardown, in which case there is nothing to
            // detach.
            if (JellySingletonHolder<IWheel, Wheel>.Instance == null)
            {
                return;
            }

            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnd;
        }

        private void SubscribeOnPowerupsStoreEvents()
        {
            foreach (PowerupBase powerup in this.PowerupsManager.Powerups)
            {
                powerup.Activated -= this.OnPowerupsActivated;
                powerup.Activated += this.OnPowerupsActivated;
            }
        }

        private void UnsubscribeFromPowerupsStoreEvents()
        {
            foreach (PowerupBase powerup in this.PowerupsManager.Powerups)
            {
                powerup.Activated -= this.OnPowerupsActivated;

                // Stopped handlers are only ever attached to timed power-ups, so only those need
                // detaching.
                TimedPowerup timedPowerup = powerup as TimedPowerup;

                if (timedPowerup != null)
                {
                    timedPowerup.Stopped -= this.OnPowerupStopped;
                }
            }
        }
       
        private void OnWheelSpinEnd(WheelSegmentEconomy economy)
        {
            this.View.SetInteractable(true);
        }

        private void OnWheelSpinStarted(bool obj)
        {
            this.View.SetInteractable(false);
        }

        private void OnPowerupStopped(powerupsPowerupType startedPowerup)
        {
             // The power-up is looked up by type and cast with as, so a type that is not a timed
             // power-up is ignored.
             TimedPowerup timedPowerup = this.PowerupsManager.GetPowerUp(startedPowerup) as TimedPowerup;

            if (timedPowerup == null)
            {
                return;
            }

            // The handler is detached once the power-up has stopped; OnPowerupsActivated attaches
            // it again on the next activation.
            timedPowerup.Stopped -= OnPowerupStopped;
            this.RemoveActivatedPowerupFromList(timedPowerup);
        }

        private void OnPowerupsActivated(powerupsPowerupType startedPowerup)
        {
             TimedPowerup timedPowerup = this.PowerupsManager.GetPowerUp(startedPowerup) as TimedPowerup;

            if (timedPowerup == null)
            {
                return;
            }

            // Removing before adding keeps a power-up that is activated again from getting a
            // second Stopped handler.
            timedPowerup.Stopped -= OnPowerupStopped;
            timedPowerup.Stopped += OnPowerupStopped;
            this.AddActivatedPowerupToList(timedPowerup);
        }
        
        private void SubscribeOnViewEvents()
        {
            this.View.IndicatorClicked -= this.OnIndicatorClicked;
            this.View.IndicatorClicked += this.OnIndicatorClicked;
            
            this.View.SwitchPeriodOver -= this.OnViewSwitchPeriodIsOver;
            this.View.SwitchPeriodOver += this.OnViewSwitchPeriodIsOver;
        }

        private void UnsubscribeFromViewEvents()
        {
            this.View.IndicatorClicked -= this.OnIndicatorClicked;
            
            this.View.SwitchPeriodOver -= this.OnViewSwitchPeriodIsOver;
        }
        
        private void OnIndicatorClicked()
        {
            // The store-open event is logged with the navigation-button trigger before the popup
            // is requested.
            AnalyticsManager.LogPowerUpStoreOpen(PowerUpStoreOpenTrigger.NavButton);
            this.PopupManager.ShowPopup(PopupNamesType.PowerupStore);
        }

        private void SetInitialState()
        {
            this.DisplayNextPowerup();
        }

        private void LoadActivePowerups()
        {
            foreach (PowerupBase powerupBase in this.PowerupsManager.Powerups)
            {
                TimedPowerup timedPowerup = powerupBase as TimedPowerup;

                // At registration only active timed power-ups are loaded; any others join later
                // through Activated.
                bool isTimedPowerupActive = timedPowerup != null && timedPowerup.IsActive;

                if (isTimedPowerupActive)
                {
                    this._powerupsCarousel.AddPowerup(timedPowerup.Type);
                    timedPowerup.Stopped -= this.OnPowerupStopped;
                    timedPowerup.Stopped += this.OnPowerupStopped;
                }
            }

            // Reset is called once all active entries are in the carousel, before SetInitialState
            // makes the first MoveNext call.
            this._powerupsCarousel.Reset();
        }

        private void RemoveActivatedPowerupFromList(TimedPowerup powerup)
        {
            this._powerupsCarousel.Remove(powerup.Type);
            this.DisplayNextPowerup();
            // Restarting the timer gives the entry just shown a full switch period before the view
            // asks for the next one.
            this.View.ResetAndStartSwitchTimer(View.IndicatorSwitchPeriod);
        }

        private void AddActivatedPowerupToList(TimedPowerup powerup)
        {
            this._powerupsCarousel.AddPowerup(powerup.Type);
            this.DisplayNextPowerup();
            this.View.ResetAndStartSwitchTimer(View.IndicatorSwitchPeriod);
        }

        private void DisplayNextPowerup()
        {
            // The carousel advances on every call, even when the method returns early below.
            PowerupsCarousel.PowerupIconItem nextPowerup = this._powerupsCarousel.MoveNext();

            // Both lookups are cast directly to TimedPowerup, so they must resolve to a timed
            // power-up or null; the display is left unchanged if either is null.
            TimedPowerup oldPowerup = (TimedPowerup)this.PowerupsManager.GetPowerUp(this.View.CurrentPowerup);
            TimedPowerup newPowerup = (TimedPowerup)this.PowerupsManager.GetPowerUp(nextPowerup.Type);

            if (oldPowerup == null || newPowerup == null)
            {
                return;
            }

            // The icon is looked up even when the default branch below uses the view's default
            // sprite instead.
            Sprite powerupNewSprite = this.PowerupsIcons[newPowerup.Type];

            // The view gets the sprite, the type, a default flag, the incoming remaining seconds
            // and, as the last argument, the outgoing power-up's remaining seconds. The last
            // argument is nonzero only when the view is not currently showing the default entry.
            // For example, moving from a power-up with 120 seconds left to the default entry
            // passes 0 and 120.
            if (nextPowerup.IsDefault)
            {
                if (!View.IsDefaultPowerup)
                {
                    View.DisplayPowerup(View.DefaultButtonSprite, nextPowerup.Type, true, 0, oldPowerup.RemainingSeconds);
                }
                else
                {
                    View.DisplayPowerup(View.DefaultButtonSprite, nextPowerup.Type, true, 0, 0);
                }
            }
            else if (!View.IsDefaultPowerup)
            {
                View.DisplayPowerup(powerupNewSprite, nextPowerup.Type, false, newPowerup.RemainingSeconds, oldPowerup.RemainingSeconds);
            }
            else
            {
                View.DisplayPowerup(powerupNewSprite, nextPowerup.Type, false, newPowerup.RemainingSeconds, 0);
            }
        }

        /// <summary>
        /// Raised by the view when its switch timer runs out, which cycles the indicator to the
        /// next carousel entry.
        /// </summary>
        private void OnViewSwitchPeriodIsOver()
        {
            this.DisplayNextPowerup();
        }
    }
}
