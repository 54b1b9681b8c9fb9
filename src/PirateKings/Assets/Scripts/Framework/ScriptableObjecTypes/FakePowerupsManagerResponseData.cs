/*
 * Serves locally configured powerup data in the shape of the server's powerup responses, store
 * packages and purchase results. The data lives as an asset in a ScriptableObject with settings
 * for each powerup (texts, store item id, duration, remaining seconds, active flag). Instance
 * loads that asset from Resources, or creates an in-memory one with defaults. MakeDebugPurchase
 * sets a powerup's active flag, raises TimedPowerupOn for timed types and then calls back with an
 * OK response. After that, GetFakePowerupsDataResponse reports remaining seconds for that powerup.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;
using UnityEngine;

namespace PirateKings.Framework.ScriptableObjectTypes
{
    /// <summary>
    /// Public fields of a ScriptableObject are serialized by Unity into the asset, so values set on
    /// the asset are what Instance returns.
    /// </summary>
    [Serializable]
    public class FakePowerupsManagerResponseData : ScriptableObject 
    {
        #region constants

        private const  string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_FILE_PATH      = "Assets/Resources/Powerups/FakePowerupsManagerResponseData.asset";
        private const  string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_FILE_NAME      = "FakePowerupsManagerResponseData.asset";
        private const  string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_FILE_NAME_NO_EXT = "FakePowerupsManagerResponseData";

        /// <summary>
        /// Path for Resources.Load: relative to a Resources folder and without the .asset
        /// extension, matching the file under Assets/Resources/Powerups.
        /// </summary>
        private const  string TARGET_RESOURCE_PATH = "Powerups/FakePowerupsManagerResponseData";

        private const string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_PARENT_FOLDER     = "Assets/Resources";
        private const string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_FILE_FOLDER_NAME  = "Powerups";
        private const string POWERUPS_FAKE_MANAGER_RESPONSE_DATA_FOLDER            = "Assets/Resources/Powerups";

        /// <summary>
        /// Default texts applied by InitializeDefaults. Miners speed gets only texts because it is
        /// not handled as a timed powerup here.
        /// </summary>
        private const string   CASH_MULTIPLIER_DEFAULT_NAME        = "Wheel Cash";
        private const string   CASH_MULTIPLIER_DEFAULT_DESCRIPTION = "All cash pricess on the wheel are doubled";

        private const string   SPINS_REGENERATION_DEFAULT_NAME        = "Faster Spin Regeneration";
        private const string   SPINS_REGENERATION_DEFAULT_DSCRIPTION  = "Speeding up the spins liquid regeneration by X";

        private const string   SPINS_CAP_DEFAULT_NAME        = "Enlarge Spin-Bar";
        private const string   SPINS_CAP_DEFAULT_DESCRIPTION = "Enlarging the pin-bar's capacity by X";

        private const string   FAST_MINERS_DEFAULT_NAME        = "Faster Miners";
        private const string   FAST_MINERS_DEFAULT_DESCRIPTION = "Speeding up miners";

        /// <summary>
        /// Both defaults are 180 seconds, so by default a turned-on timed powerup reports its full
        /// duration as remaining.
        /// </summary>
        private const int DEFAULT_REMAINING_TIME = 3 * 60;
        private const int DEFAULT_DURATION       = 3 * 60;

        #endregion
        #region events

        /// <summary>
        /// Raised with the powerup type and its configured remaining seconds. Types without a
        /// remaining-seconds lookup in TurnOnTimedPowerup are reported with 0.
        /// </summary>
        public event Action<PowerupType, int> TimedPowerupOn; 
        public event Action<PowerupType> TimedPowerupOff;
        #endregion

        #region data members

        /// <summary>
        /// Cached by Instance after the first load or creation.
        /// </summary>
        private static FakePowerupsManagerResponseData _instance = null;

        /// <summary>
        /// Active flags decide whether responses carry remaining seconds. MakeDebugPurchase sets
        /// them to true, and nothing in this class sets them back to false.
        /// </summary>
        [SerializeField]
        public bool CashMultiplierActive;
        [SerializeField]
        public string CashMultiplierName;
        [SerializeField]
        public string CashMultiplierDescription;
        [SerializeField]
        public string CashMultiplierIconUrl;
        [SerializeField]
        public string CashMultiplierStoreItemId;
        [SerializeField]
        public int CashMultiplierDiscountAmount;
        [SerializeField]
        public float CashMultiplierOldItemPrice;
        [SerializeField]
        public int CashMultiplierPriceTier;
        [SerializeField]
        public int CashMultiplierMultiplier;
        [SerializeField]
        public int CashMultiplierDurationInSeconds;
        /// <summary>
        /// Remaining seconds are fixed settings. Nothing here counts them down; they are read as-is
        /// each time.
        /// </summary>
        [SerializeField]
        public int CashMultiplierRemainingSeconds;
        [SerializeField]
        public int CashMultiplierLocationAtStore;


        [SerializeField]
        public bool MinersSpeedActive;
        [SerializeField]
        public string MinersSpeedName;
        [SerializeField]
        public string MinersSpeedDescription;
        [SerializeField]
        public string MainersSpeedIconUrl;
        [SerializeField]
        public string MainersSpeedStoreItemId;
        [SerializeField]
        public int    MainersSpeedDiscountAmount;
        [SerializeField]
        public float  MainersSpeedOldItemPrice;
        [SerializeField]
        public int    MainersSpeedPriceTier;
        /// <summary>
        /// Sent as the miners speed powerup's Multiplier in GetFakePowerupsDataResponse.
        /// </summary>
        [SerializeField]
        public float  MainersSpeedSpeed;
        [SerializeField]
        public int    MainersSpeedDurationInSeconds;
        [SerializeField]
        public int    MinersSpeedRemainingSeconds;


        [SerializeField]
        public bool SpinsCapActive;
        [SerializeField]
        public string SpinsCapName;
        [SerializeField]
        public string SpinsCapDescription;
        [SerializeField]
        public string SpinsCapIconUrl;
        [SerializeField]
        public string SpinsCapStoreItemId;
        [SerializeField]
        public int    SpinsCapDiscountAmount;
        [SerializeField]
        public float  SpinsCapOldItemPrice;
        [SerializeField]
        public int    SpinsCapPriceTier;
        [SerializeField]
        public int    SpinsCapCap;
        [SerializeField]
        public int    SpinsCapDurationInSeconds;
        [SerializeField]
        public int    SpinsCapRemainingSeconds;
        [SerializeField]
        public int    SpinsCapLocationAtStore;


        [SerializeField]
        public bool   SpinsRegenerationActive;
        [SerializeField]
        public string SpinsRegenerationName;
        [SerializeField]
        public string SpinsRegenerationDescription;
        [SerializeField]
        public string SpinsRegenerationIconUrl;
        [SerializeField]
        public string SpinsRegenerationStoreItemId;
        [SerializeField]
        public int    SpinsRegenerationDiscountAmount;
        [SerializeField]
        public float  SpinsRegenerationOldItemPrice;
        [SerializeField]
        public int    SpinsRegenerationPriceTier;
        [SerializeField]
        public int    SpinsRegenerationSpinsToAdd;
        [SerializeField]
        public int    SpinsRegenerationDurationInSeconds;
        [SerializeField]
        public int    SpinsRegenerationRemainingSeconds;
        [SerializeField]
        public int    SpinsRegenerationLocationAtStore;

        #endregion

        #region properties

        /// <summary>
        /// Lazily resolves the shared instance: first from the Resources asset, otherwise from a
        /// new in-memory instance with InitializeDefaults applied. The created instance is not
        /// saved as an asset. The null check uses Unity's object comparison, so a destroyed
        /// instance is loaded or created again.
        /// </summary>
        public static FakePowerupsManagerResponseData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<FakePowerupsManagerResponseData>(TARGET_RESOURCE_PATH);
                    if (_instance == null)
                    {
                        _instance = CreateInstance<FakePowerupsManagerResponseData>();
                        _instance.InitializeDefaults();
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region public methods
        
        /// <summary>
        /// Only looks up the remaining seconds and raises TimedPowerupOn. It does not touch the
        /// active flags, so the data response changes only if MakeDebugPurchase set them.
        /// </summary>
        public void TurnOnTimedPowerup(PowerupType powerupType)
        {
            UnityEngine.Debug.Log("EDITOR TURN_POWERUP_ON: " + powerupType);
            var remainingTime = 0;
            // MinersSpeed and any other unlisted type fall through with remainingTime 0.
            switch (powerupType)
            {
                case PowerupType.CashMultiplier:
                    remainingTime = CashMultiplierRemainingSeconds;
                    break;
                case PowerupType.SpinCap:
                    remainingTime = SpinsCapRemainingSeconds;
                    break;
                case PowerupType.SpinRegeneration:
                    remainingTime = SpinsRegenerationRemainingSeconds;
                    break;
            }

            if (TimedPowerupOn != null)
                TimedPowerupOn(powerupType, remainingTime);
        }

        /// <summary>
        /// Raises TimedPowerupOff only; active flags and remaining seconds keep their values.
        /// </summary>
        public void TurnOffTimedPowerup(PowerupType powerupType)
        {
            UnityEngine.Debug.Log("EDITOR TURN_POWERUP_OFF: " + powerupType);
            if (TimedPowerupOff != null)
                TimedPowerupOff(powerupType);
        }

        /// <summary>
        /// Builds one response from the fields. Each timed powerup reports its configured remaining
        /// seconds when active and 0 otherwise. Example: SpinsCapActive false with
        /// SpinsCapRemainingSeconds 180 gives SpinBarCapPowerup.RemainingSeconds 0.
        /// </summary>
        public PowerupsDataResponse GetFakePowerupsDataResponse()
        {
            PowerupsDataResponse response = new PowerupsDataResponse();

            response.CashMultiplierPowerup = new CashMultiplierPowerupServerData
            {
                PowerupName  = CashMultiplierName,
                Description = CashMultiplierDescription,
                PremiumItemID =  CashMultiplierStoreItemId,
                Multiplier = CashMultiplierMultiplier,
                DurationInSeconds = CashMultiplierDurationInSeconds,
                IndexAtStore = CashMultiplierLocationAtStore
            };
            response.CashMultiplierPowerup.RemainingSeconds= CashMultiplierActive ? CashMultiplierRemainingSeconds : 0;

            // Miners speed reports IsActive directly instead of remaining seconds, and no duration
            // or store index is filled in for it.
            response.MinersSpeedPowerup = new MinersSpeedPowerupServerData
            {
                IsActive = MinersSpeedActive,
                PowerupName = MinersSpeedName,
                Description = MinersSpeedDescription,
                PremiumItemID = MainersSpeedStoreItemId,
                Multiplier = MainersSpeedSpeed

            };

            response.SpinBarCapPowerup = new SpinCapPowerupServerData
            {
                PowerupName = SpinsCapName,
                Description = SpinsCapDescription,
                PremiumItemID = SpinsCapStoreItemId,
                Cap = SpinsCapCap,
                DurationInSeconds = SpinsCapDurationInSeconds,
                IndexAtStore = SpinsCapLocationAtStore
            };
            response.SpinBarCapPowerup.RemainingSeconds = SpinsCapActive ? SpinsCapRemainingSeconds : 0;

            response.SpinsRegenerationPowerup = new SpinsRegenerationPowerupServerData
            {
                PowerupName = SpinsRegenerationName,
                Description = SpinsRegenerationDescription,
                PremiumItemID = SpinsRegenerationStoreItemId,
                SpinsToAdd = SpinsRegenerationSpinsToAdd,
                DurationInSeconds = SpinsRegenerationDurationInSeconds,
                IndexAtStore = SpinsRegenerationLocationAtStore
            };
            response.SpinsRegenerationPowerup.RemainingSeconds = SpinsRegenerationActive ? SpinsRegenerationRemainingSeconds : 0;
            return response;
        }

        /// <summary>
        /// Marks the powerup active, raises TimedPowerupOn for timed types, then completes
        /// synchronously with an OK response. Example: SpinRegeneration with
        /// SpinsRegenerationRemainingSeconds 180 fires TimedPowerupOn(SpinRegeneration, 180) and
        /// calls back with RemainingSeconds 180. MinersSpeed calls back with 0 and fires no event.
        /// </summary>
        public void MakeDebugPurchase(PowerupType powerup, Action<InAppPurchaseResponse> purchaseCallback)
        {
            InAppPurchaseResponse response = new InAppPurchaseResponse();
            var remainingTime = 0;
            switch (powerup)
            {

                case PowerupType.CashMultiplier:
                    CashMultiplierActive = true;
                    remainingTime = CashMultiplierRemainingSeconds;
                    // The event fires before the purchase callback, so listeners see the powerup
                    // switched on before the caller handles the response.
                    TurnOnTimedPowerup(powerup);
                    break;
                case PowerupType.MinersSpeed:
                    MinersSpeedActive = true;
                    break;
                case PowerupType.SpinCap:
                    SpinsCapActive = true;
                    remainingTime = SpinsCapRemainingSeconds;
                    TurnOnTimedPowerup(powerup);
                    break;
                case PowerupType.SpinRegeneration:
                    SpinsRegenerationActive = true;
                    remainingTime = SpinsRegenerationRemainingSeconds;
                    TurnOnTimedPowerup(powerup);
                    break;
            }

            // A type not listed in the switch still gets an OK response, with RemainingSeconds 0
            // and no flag changed.
            response.RemainingSeconds = remainingTime;
            response.ErrorCode = ErrorCodeType.OK;
            purchaseCallback.SafeInvoke(response);
        }

        /// <summary>
        /// Sets texts for all four powerups, plus 180-second duration and remaining values for the
        /// three timed ones. Store ids, prices, multipliers and active flags keep their current
        /// values, which are empty, zero or false on a newly created instance.
        /// </summary>
        public void InitializeDefaults()
        {
            CashMultiplierName = CASH_MULTIPLIER_DEFAULT_NAME;
            CashMultiplierDescription = CASH_MULTIPLIER_DEFAULT_DESCRIPTION;
            CashMultiplierDurationInSeconds = DEFAULT_DURATION;
            CashMultiplierRemainingSeconds = DEFAULT_REMAINING_TIME;


            MinersSpeedName = FAST_MINERS_DEFAULT_NAME;
            MinersSpeedDescription = FAST_MINERS_DEFAULT_DESCRIPTION;


            SpinsCapName = SPINS_CAP_DEFAULT_NAME;
            SpinsCapDescription = SPINS_CAP_DEFAULT_DESCRIPTION;
            SpinsCapDurationInSeconds = DEFAULT_DURATION;
            SpinsCapRemainingSeconds = DEFAULT_REMAINING_TIME;

            SpinsRegenerationName = SPINS_REGENERATION_DEFAULT_NAME;
            SpinsRegenerationDescription = SPINS_REGENERATION_DEFAULT_DSCRIPTION;
            SpinsRegenerationDurationInSeconds = DEFAULT_DURATION;
            SpinsRegenerationRemainingSeconds = DEFAULT_REMAINING_TIME;

        }

        /// <summary>
        /// Builds one package with the four powerup store items in the order cash multiplier, spins
        /// regeneration, spins cap, miners speed. Each item uses its configured store item id.
        /// Amount 1, price tier 3, one free item and discount 20 are fixed here, independent of the
        /// per-powerup price tier and discount fields.
        /// </summary>
        public ClientPremiumPackage CreateFakePowerupPackages()
        {
            ClientPremiumPackage retData = new ClientPremiumPackage();
            retData.ID = "Fake Powerups Package";
            
            retData.Items = new List<PremiumItem>();

            PremiumItem cachMultiplierItem = new PremiumItem();
            cachMultiplierItem.Amount = 1;
            cachMultiplierItem.ID = CashMultiplierStoreItemId;
            cachMultiplierItem.PriceTier = 3;
            cachMultiplierItem.Type = InAppType.Powerup;
            cachMultiplierItem.ItemAmountFree = 1;
            cachMultiplierItem.ItemDiscountAmount = 20;
            retData.Items.Add(cachMultiplierItem);

            PremiumItem spinsRenerationsPowerup = new PremiumItem();
            spinsRenerationsPowerup.Amount = 1;
            spinsRenerationsPowerup.ID = SpinsRegenerationStoreItemId;
            spinsRenerationsPowerup.PriceTier = 3;
            spinsRenerationsPowerup.Type = InAppType.Powerup;
            spinsRenerationsPowerup.ItemAmountFree = 1;
            spinsRenerationsPowerup.ItemDiscountAmount = 20;
            retData.Items.Add(spinsRenerationsPowerup);


            PremiumItem spinsCapPowerup = new PremiumItem();
            spinsCapPowerup.Amount = 1;
            spinsCapPowerup.ID = SpinsCapStoreItemId;
            spinsCapPowerup.PriceTier = 3;
            spinsCapPowerup.Type = InAppType.Powerup;
            spinsCapPowerup.ItemAmountFree = 1;
            spinsCapPowerup.ItemDiscountAmount = 20;
            retData.Items.Add(spinsCapPowerup);


            PremiumItem minersSpeedPowerup = new PremiumItem();
            minersSpeedPowerup.Amount = 1;
            minersSpeedPowerup.ID = MainersSpeedStoreItemId;
            minersSpeedPowerup.PriceTier = 3;
            minersSpeedPowerup.Type = InAppType.Powerup;
            minersSpeedPowerup.ItemAmountFree = 1;
            minersSpeedPowerup.ItemDiscountAmount = 20;
            retData.Items.Add(minersSpeedPowerup);

            return retData;
        }

        /// <summary>
        /// Empty: spins and attacks leave this data unchanged.
        /// </summary>
        public void SpinWasDone()
        {
        }

        public void AttackWasDone()
        {
        }

        #endregion
    }
}
