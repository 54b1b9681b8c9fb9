/*
 * Keeps the player's powerups in a dictionary keyed by type, built from the powerups section of
 * the login response. Each type is added only when its section is present. LoadPowerups disposes
 * the previous powerups, rebuilds the dictionary and wires purchase and stop events. It runs after
 * injection and again whenever the powerup data manager reports an update. Stop events and
 * restored or pre-activated powerups are passed to PowerupFxManager, which plays the matching
 * visuals. Dispose tears down the powerups and the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Game.Events;

namespace PirateKings.Framework.Services
{
    public class PowerupManager : IPowerupManager, IDisposable
    {

        #region Inject Data
        [Inject]
        public IPowerupsEventBus PowerupsEvents { get; set; }

        /// <summary>
        /// Receives stop events from here, and start events for powerups restored or pre-activated
        /// at load.
        /// </summary>
        [Inject]
        public PowerupFxManager PowerupFxManager { get; set; }
        #endregion

        /// <summary>
        /// Null until the first LoadPowerups, which replaces it with a new dictionary on every
        /// load.
        /// </summary>
        private IDictionary<PowerupType, PowerupBase> _powerupsDictionary;

        /// <summary>
        /// Returns null for a type that was not in the last loaded data, because TryGetValue leaves
        /// the out value at its default.
        /// </summary>
        public PowerupBase GetPowerUp(PowerupType type)
        {
            PowerupBase powerup;
            _powerupsDictionary.TryGetValue(type, out powerup);
            return powerup;
        }

        /// <summary>
        /// Builds a fresh list on each access, so callers iterate a snapshot, not the live
        /// dictionary.
        /// </summary>
        public List<PowerupBase> Powerups
        {
            get
            {
                return _powerupsDictionary.Values.ToList();
            }
        }

        public bool IsPowerupExists(PowerupType type)
        {
            return (GetPowerUp(type) != null);
        }

        /*
         * 
         * Mandatory initialization
         * 
         */
        #region Load Data

        [PostConstruct]
        public void LoadPowerups()
        {
            // Disposes the previous load's powerups before the dictionary is replaced. Because the
            // dictionary is new, each Add below cannot hit a duplicate key.
            CleanPowerups();
            _powerupsDictionary = new Dictionary<PowerupType, PowerupBase>();

             var response = LoginResponseContainer.LoginResponse.PowerupsDataResponse;

            AddMinersSpeedPowerup(response);
            AddSpinRegenerationPowerup(response);
            AddSpinCapPowerup(response);
            AddCashMultiplierPowerup(response);
            AddDoubleHitPowerup(response);
            // Subscribing after the Add calls lets the Stopped handlers attach to the newly built
            // timed powerups.
            SubscribeToPowerupsEvents();
        }

        [PostConstruct]
        public void SubscribeToPowerupDataUpdates()
        {
            // Remove-then-add keeps exactly one handler on DataUpdated even if this runs again.
            JellyServiceLocator.PowerupDataManager.DataUpdated -= LoadPowerups;
            JellyServiceLocator.PowerupDataManager.DataUpdated += LoadPowerups;
        }

        private void UnSubscriveFromPowerupDataUpdates()
        {
            JellyServiceLocator.PowerupDataManager.DataUpdated -= LoadPowerups;
            PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
            PowerupsEvents.PowerupPurchaseFailed -= OnPowerupPurchaseFailed;
            var powerup = GetPowerUp(PowerupType.DoubleHit);
            if (powerup != null)
            {
                ((DoubleHitPowerup) powerup).Deactivated -= OnDoubleHitPowerupStopped;
            }
        }

        #endregion

        /// <summary>
        /// Activates every TimedPowerup with time left and shows its effect without animation.
        /// Powerups that are not timed, or have 0 seconds left, are skipped.
        /// </summary>
        public void ActivatePurchasedPowerUps()
        {
            foreach (PowerupBase item in Powerups)
            {
                var powerupItem = item as TimedPowerup;
                if (powerupItem != null && powerupItem.RemainingSeconds > 0)
                {
                    powerupItem.Activate();
                    PowerupFxManager.PlayPowerupStartedFx(powerupItem.Type, false);
                }
            }
        }

        private void AddMinersSpeedPowerup(PowerupsDataResponse response)
        {
            if (response.MinersSpeedPowerup == null)
            {
                return;
            }

            var minersSpeedPowerup = new MinersSpeedPowerup(response.MinersSpeedPowerup);
            _powerupsDictionary.Add(PowerupType.MinersSpeed, minersSpeedPowerup);
        }

        private void AddSpinRegenerationPowerup(PowerupsDataResponse response)
        {
            if (response.SpinsRegenerationPowerup == null)
            {
                return;
            }

            var spinRegeneration = new SpinRegenerationPowerup(response.SpinsRegenerationPowerup);
            _powerupsDictionary.Add(PowerupType.SpinRegeneration, spinRegeneration);
        }

        private void AddSpinCapPowerup(PowerupsDataResponse response)
        {
            if (response.SpinBarCapPowerup == null)
            {
                return;
            }

            var spinCap = new SpinCapPowerup(response.SpinBarCapPowerup);
            _powerupsDictionary.Add(PowerupType.SpinCap, spinCap);
        }

        private void AddCashMultiplierPowerup(PowerupsDataResponse response)
        {
            if (response.CashMultiplierPowerup == null)
            {
                return;
            }

            var cashMultiplier = new CashMultiplierPowerup(response.CashMultiplierPowerup);
            _powerupsDictionary.Add(PowerupType.CashMultiplier, cashMultiplier);
        }

        /// <summary>
        /// Unlike the others, DoubleHit reports its end through Deactivated, which is routed to the
        /// same stop handling as the timed powerups.
        /// </summary>
        private void AddDoubleHitPowerup(PowerupsDataResponse response)
        {
            if (response.DoubleHitPowerup == null)
            {
                return;
            }

            var doubleHitPowerup = new DoubleHitPowerup(response.DoubleHitPowerup);
            _powerupsDictionary.Add(PowerupType.DoubleHit, doubleHitPowerup);

            doubleHitPowerup.Deactivated += OnDoubleHitPowerupStopped;

            // When the response flags DoubleCashOnAttack, the powerup is activated during loading
            // and its indicator appears without animation.
            if (response.DoubleHitPowerup.DoubleCashOnAttack)
            {
                doubleHitPowerup.Activate();
                PowerupFxManager.PlayPowerupStartedFx(PowerupType.DoubleHit, false);
            }
        }

        private void OnDoubleHitPowerupStopped()
        {
            OnPowerupStopped(PowerupType.DoubleHit);
        }

        /// <summary>
        /// Logs the purchase to the "Main" trace, then activates the powerup of that type from the
        /// current dictionary.
        /// </summary>
        private void OnPowerupSuccessfullyPurchased(PowerupType powerupType)
        {
            string entry = string.Format("purchase of Powerup <{0}> successful", powerupType);
            JellyServiceLocator.TraceLogManager.WriteEntry(entry, "Main");

            var powerup = GetPowerUp(powerupType);
            powerup.Activate();
        }

        private void OnPowerupPurchaseFailed(PowerupType powerupType)
        {
            string entry = string.Format("purchase of Powerup <{0}> failed", powerupType);
            JellyServiceLocator.TraceLogManager.WriteEntry(entry, "Main");
        }

        private void SubscribeToPowerupsEvents()
        {
            // Each event handler is removed before it is added, so reloads never stack duplicate
            // handlers.
            PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
            PowerupsEvents.PowerupSuccessfullyPurchased += OnPowerupSuccessfullyPurchased;

            PowerupsEvents.PowerupPurchaseFailed -= OnPowerupPurchaseFailed;
            PowerupsEvents.PowerupPurchaseFailed += OnPowerupPurchaseFailed;

            foreach (PowerupBase powerup in Powerups)
            {
                var timedPowerup = powerup as TimedPowerup;
                if (timedPowerup != null)
                {
                    timedPowerup.Stopped -= OnPowerupStopped;
                    timedPowerup.Stopped += OnPowerupStopped;
                }
            }
        }

        /// <summary>
        /// Maps the stopped type to its off effect in PowerupFxManager.
        /// </summary>
        private void OnPowerupStopped(PowerupType powerupType)
        {
            PowerupFxManager.PlayPowerupStoppedFx(powerupType);
        }

        public void Dispose()
        {
            CleanPowerups();
            UnSubscriveFromPowerupDataUpdates();
        }

        /// <summary>
        /// Does nothing before the first load. It disposes each powerup but leaves the dictionary
        /// in place, and LoadPowerups then replaces it.
        /// </summary>
        private void CleanPowerups()
        {
            if (_powerupsDictionary == null)
            {
                return;
            }

            foreach (PowerupBase powerup in Powerups)
            {
                powerup.Dispose();
            }
        }
    }
}
