/*
 * Keeps a table of powerups keyed by type and drives their activation. LoadPowerups runs after
 * injection and creates the empty table. The private Add methods fill it from a
 * PowerupsDataResponse, one entry per non-null section. SubscribeToPowerupsEvents wires purchase
 * results from the event bus and stop notices from each timed powerup present.
 * SubscribeToFakeOnOffEvents routes on/off notices from the FakePowerupsManagerResponseData
 * singleton into Activate and Stop. ActivatePurchasedPowerUps and stop notices play effects
 * through PowerupFxManager.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Utils;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.ScriptableObjectTypes;
using PirateKings.Game.Events;

namespace PirateKings.Framework.Services
{
    public class FakePowerupManager : IPowerupManager
    {
        /// <summary>
        /// Holds at most one powerup per type. It is null until LoadPowerups runs, so every member
        /// that reads it needs that call first.
        /// </summary>
        private IDictionary<PowerupType, PowerupBase> _powerupsDictionary;

        [Inject]
        public IPowerupsEventBus PowerupsEvents { get; set; }

        [Inject]
        public PowerupFxManager PowerupFxManager { get; set; }

        public PowerupBase GetPowerUp(PowerupType type)
        {
            PowerupBase powerup;
            // TryGetValue leaves powerup null when the type has no entry, so callers get null
            // instead of an exception.
            _powerupsDictionary.TryGetValue(type, out powerup);
            return powerup;
        }

        public bool IsPowerupExists(PowerupType type)
        {
            return GetPowerUp(type) != null;
        }

        public List<PowerupBase> Powerups
        {
            // ToList copies the values into a new list on each read, so the loops below walk a
            // snapshot rather than the live dictionary.
            get { return _powerupsDictionary.Values.ToList(); }
        }

        [PostConstruct]
        public void LoadPowerups()
        {
            // Replaces the table with a new empty one, dropping any entries already added.
            _powerupsDictionary = new Dictionary<PowerupType, PowerupBase>();
        }

        private void SubscribeToFakeOnOffEvents()
        {
            // Removing before adding keeps each handler registered once even if this runs
            // repeatedly; SubscribeToPowerupsEvents uses the same pairing.
            FakePowerupsManagerResponseData.Instance.TimedPowerupOn -= OnTimedPowerupOn;
            FakePowerupsManagerResponseData.Instance.TimedPowerupOn += OnTimedPowerupOn;
            FakePowerupsManagerResponseData.Instance.TimedPowerupOff -= OnTimedPowerupOff;
            FakePowerupsManagerResponseData.Instance.TimedPowerupOff += OnTimedPowerupOff;
        }

        public void ActivatePurchasedPowerUps()
        {
            foreach (PowerupBase powerup in Powerups)
            {
                TimedPowerup tPowerup = powerup as TimedPowerup;

                // Only timed powerups with time left are restarted. Non-timed entries and ones at
                // RemainingSeconds 0 are skipped.
                if (tPowerup != null && tPowerup.RemainingSeconds > 0)
                {
                    tPowerup.Activate();
                    PowerupFxManager.PlayPowerupStartedFx(tPowerup.Type, false);
                }
            }
        }

        private void OnTimedPowerupOn(PowerupType powerupType, int remainingSeconds)
        {
            // The indexer throws if the type has no entry, so the null check below only catches an
            // entry that is not a TimedPowerup.
            var powerup = _powerupsDictionary[powerupType] as TimedPowerup;
            if (powerup == null)
            {
                Debugger.Log("[FakePowerupManager] Can't turn on" + powerupType + " powerup ", Debugger.LogLevelType.Error, null);
            }
            else
            {
                powerup.Activate();
            }
        }

        private void OnTimedPowerupOff(PowerupType powerupType)
        {
            var powerup = _powerupsDictionary[powerupType] as TimedPowerup;
            if (powerup == null)
            {
                Debugger.Log("[FakePowerupManager] Can't turn off" + powerupType + " powerup ", Debugger.LogLevelType.Error, null);
            }
            else
            {
                powerup.Stop();
            }
        }

        private void AddMinersSpeedPowerup(PowerupsDataResponse response)
        {
            // A null section means the response carries nothing for this powerup, and no entry is
            // made.
            if (response.MinersSpeedPowerup == null)
            {
                return;
            }
            MinersSpeedPowerup powerup = new MinersSpeedPowerup(response.MinersSpeedPowerup);
            // Dictionary.Add throws on a duplicate key, so each Add method succeeds once per
            // table; a second call needs LoadPowerups to reset the table first.
            _powerupsDictionary.Add(PowerupType.MinersSpeed, powerup);
        }

        private void AddSpinRegenerationPowerup(PowerupsDataResponse response)
        {
            if (response.SpinsRegenerationPowerup == null)
            {
                return;
            }
            SpinRegenerationPowerup powerup = new SpinRegenerationPowerup(response.SpinsRegenerationPowerup);
            _powerupsDictionary.Add(PowerupType.SpinRegeneration, powerup);
        }

        private void AddSpinCapPowerup(PowerupsDataResponse response)
        {
            if (response.SpinBarCapPowerup == null)
            {
                return;
            }
            SpinCapPowerup powerup = new SpinCapPowerup(response.SpinBarCapPowerup);
            _powerupsDictionary.Add(PowerupType.SpinCap, powerup);
        }

        private void AddCashMultiplierPowerup(PowerupsDataResponse response)
        {
            if (response.CashMultiplierPowerup == null)
            {
                return;
            }
            CashMultiplierPowerup powerup = new CashMultiplierPowerup(response.CashMultiplierPowerup);
            _powerupsDictionary.Add(PowerupType.CashMultiplier, powerup);
        }

        public void SubscribeToPowerupsEvents()
        {
            PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
            PowerupsEvents.PowerupSuccessfullyPurchased += OnPowerupSuccessfullyPurchased;

            PowerupsEvents.PowerupPurchaseFailed -= OnPowerupPurchaseFailed;
            PowerupsEvents.PowerupPurchaseFailed += OnPowerupPurchaseFailed;

            // Stop handlers attach only to entries present at this moment. A powerup added
            // afterwards gets none until this runs again.
            foreach (PowerupBase powerup in Powerups)
            {
                TimedPowerup tPowerup = powerup as TimedPowerup;

                if (tPowerup != null)
                {
                    tPowerup.Stopped -= OnPowerupStoped;
                    tPowerup.Stopped += OnPowerupStoped;
                }
            }
        }

        private void OnPowerupStoped(PowerupType powerupType)
        {
            PowerupFxManager.PlayPowerupStoppedFx(powerupType);
        }

        private void OnPowerupSuccessfullyPurchased(PowerupType powerupType)
        {
            PowerupBase powerup = GetPowerUp(powerupType);
            // Any kind of powerup is activated here, not only timed ones.
            powerup.Activate();
        }

        private void OnPowerupPurchaseFailed(PowerupType powerupType)
        {

        }

        #region IPowerupManager implementation

        public void Dispose()
        {

        }

        #endregion
    }
}
