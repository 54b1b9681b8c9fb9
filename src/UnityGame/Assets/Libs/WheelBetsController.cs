/*
 * Keeps track of the wheel bet multiplier the player has chosen, and keeps the bet controls and
 * the wheel display in step with it. At start it subscribes to spin responses and reads the
 * feature flag and bet-wheel data from the login response. From these it builds the multiplier
 * array, or a single mock entry from the first wheel when the flag is off. It then restores the
 * saved bet and shows it without effects. Raise and decrease requests change the selection at
 * once, but saving, analytics and the animated wheel update wait on a throttled stream. Spin
 * responses with a multiplier above 1 are logged to analytics.
 */
using System;
using System.Linq;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.GameElements;
using PirateKings.Managers.Analytics;
using PirateKings.Utils;
using PirateKings.Web_Service.ServerObjects.Wheel;
using RSG;
using UniRx;

namespace PirateKings.Framework.Services
{
    public class WheelBetsController : IWheelBetsController, IInitializedOnStartService
    {
        /// <summary>
        /// Throttle window in seconds. When requests arrive less than 0.2 s apart, only the last
        /// multiplier of the burst reaches OnThrotthledUpdateBetRequest.
        /// </summary>
        private const float APPLY_BET_THROTTLE_DELAY = 0.2f;

        /// <summary>
        /// Fallback multiplier for these cases: the saved bet no longer exists, the feature flag is
        /// off, or the bet is reset. If no entry has multiplier 1, SetMultiplier resolves it to
        /// index 0.
        /// </summary>
        private const int DEFAULT_MULTIPLIER = 1;
        /// <summary>
        /// Spin cost sent to analytics when no configured entry matches the spin's multiplier.
        /// </summary>
        private const int DEFAULT_SPINS_COST = 1;

        /// <summary>
        /// Raised by SetMultiplier, only while the flag is on, and by SetNoMultiplier, with the
        /// newly selected entry.
        /// </summary>
        public event Action<WheelBetMultiplier> BetMultiplierChanged;

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public IPirateKingsSpinBetControls PkSpinBetControls { get; set; }

        [Inject]
        public IPirateKingsWheel PkWheel { get; set; }

        /// <summary>
        /// Recomputed on every read. It is 0 when the array is null or empty.
        /// </summary>
        public int CurrentMaxBetMultiplier => GetCurrentMaxMultiplier(_wheelBetMultipliers);

        /// <summary>
        /// Assigned only on the flag-on path of ApplyBetWheelsData. Index i matches Wheels[i] of
        /// the server data.
        /// </summary>
        private WheelBetMultiplier[] _wheelBetMultipliers;
        /// <summary>
        /// Upper bound that GetNextIndex and GetPreviousIndex wrap around. It is -1 for an empty
        /// array.
        /// </summary>
        private int _currentMaximumIndex;

        /// <summary>
        /// Last multiplier committed through the throttled stream, or through a reset.
        /// OnBetMultiplierChanged moves it into _previousMultiplier before overwriting it.
        /// </summary>
        private int _lastMultiplierUsed = DEFAULT_MULTIPLIER;
        /// <summary>
        /// Carries multipliers picked through the controls. It is created and subscribed in the
        /// constructor, so it is live before any request.
        /// </summary>
        private readonly Subject<int> _changeBetRequestsStream;

        private bool _isFeatureFlagOn;

        private int _previousMultiplier;
        /// <summary>
        /// Passed to PkWheel.UpdateWheel. For example, previous 2 and current 5 gives true, while
        /// equal values give false.
        /// </summary>
        private bool BetWasIncreased => _previousMultiplier < CurrentBetMultiplier;

        /// <summary>
        /// Position of the selection in _wheelBetMultipliers. It is set to 0 for the mock entry
        /// when the flag is off.
        /// </summary>
        private int CurrentMultiplierIndex { get; set; }
        public int CurrentBetMultiplier { get; private set; }
        public WheelBetMultiplier CurrentWheelBetMultiplier { get; private set; }

        public WheelBetsController()
        {
            _changeBetRequestsStream = new Subject<int>();
            // If the player taps to 2, 3 and then 5 within 0.2 s, only 5 is saved and logged, and
            // only then is the wheel animated.
            _changeBetRequestsStream.Throttle(TimeSpan.FromSeconds(APPLY_BET_THROTTLE_DELAY))
                .Subscribe(OnThrotthledUpdateBetRequest);
        }

        public void Dispose()
        {
            UnsubscribeFromSpinEvents();
            UnsubscribeFromBetControlsEvents();
        }

        public void InitializeOnStart()
        {
            // Subscribing removes the handler before adding it, so calling this more than once
            // does not attach it twice.
            SubscribeToSpinEvents();

            //initially use login data
            LoginBootstrap(LoginResponseContainer.LoginResponse);
        }

        /// <summary>
        /// Order matters here. The flag must be set before ApplyBetWheelsData and
        /// LoadLastBetOrDefault read it, and the array must exist before SetMultiplier indexes into
        /// it.
        /// </summary>
        public void LoginBootstrap(LoginResponse loginResponse)
        {
            _isFeatureFlagOn = GetIsFeatureOn(loginResponse);

            ApplyBetWheelsData(_isFeatureFlagOn, loginResponse.BetWheelsData, loginResponse.BetWheelsData.BetWheelsMinIslandlevel);

            _lastMultiplierUsed = LoadLastBetOrDefault(_wheelBetMultipliers);
            SetMultiplier(_lastMultiplierUsed);
            // Without effects, so the controls and the wheel snap to the restored bet.
            InstantUpdateGameElements(withEffects: false);
        }

        private void ApplyBetWheelsData(bool isFeatureFlagOn, BetWheelsData betWheelsData, int minIslandLevel)
        {
            // Flag off: the controls are disabled, and the wheel still gets the first wheel's
            // slots through a mock entry whose bet is forced to 1.
            if (!isFeatureFlagOn)
            {
                PkSpinBetControls.DisableBetControls();

                //If the FF is off, we need to add a mock betmultiplier from the first wheel.
                BetWheel defaultWheel = betWheelsData.Wheels[0];

                WheelBetMultiplier mockMultiplier =
                    new WheelBetMultiplier(defaultWheel.BetMultiplier, defaultWheel.SpinCost, defaultWheel.Wheel.Slots);

                SetNoMultiplier(mockMultiplier);
            }
            else
            {
                //create actual economic logic from server response with data mapping
                _wheelBetMultipliers = CreateMultipliersFromBetsData(betWheelsData);
                // Recomputed on every apply, so new prices with a different wheel count change the
                // wrap bound.
                _currentMaximumIndex = _wheelBetMultipliers.Length - 1;

                PkSpinBetControls.EnableBetControls();

                //we can show controls but we should lock buttons inocntrols in case of Island Requiremnt
                var betsLocked = GetIsBetFeatureLock(minIslandLevel);

                // Locked when the player's island level is below the minimum. For example, level 3
                // against a minimum of 5 is locked. No control events are subscribed on that path,
                // so the handlers here are not attached by it.
                if (betsLocked)
                {
                    PkSpinBetControls.LockBetControls();
                }
                else
                {
                    PkSpinBetControls.UnlockBetControls();
                    SubscribeToBetControlsEvents();
                }
            }
        }

        private bool GetIsFeatureOn(LoginResponse loginResponse)
        {
            // Treated as off when the response or its Variables is null.
            return loginResponse != null && loginResponse.Variables != null &&
                   loginResponse.Variables.bet_wheels_featureflag;
        }

        private bool GetIsBetFeatureLock(int minIslandLevel)
        {
            var currentIslandLevel = CkmClient.LatestPlayerIslandImage.Level;

            return currentIslandLevel < minIslandLevel;
        }

        /// <summary>
        /// Reuses the flag read at login. The current selection is not changed here. Only the
        /// remembered last multiplier is reset, which sets the baseline for the next comparison in
        /// OnBetMultiplierChanged.
        /// </summary>
        public void SetNewWheelPrices(BetWheelsData newBetWheelsData)
        {
            ApplyBetWheelsData(_isFeatureFlagOn, newBetWheelsData, newBetWheelsData.BetWheelsMinIslandlevel);
            _lastMultiplierUsed = DEFAULT_MULTIPLIER;
        }

        /// <summary>
        /// When the flag is off, SetMultiplier does nothing, so only the faked UI changes.
        /// _lastMultiplierUsed and the saved bet are left as they were.
        /// </summary>
        public void ResetToDefaultBet(bool fakeUi)
        {
            SetMultiplier(DEFAULT_MULTIPLIER);

            if (fakeUi)
            {
                FakeDefaultBetUi();
            }
        }

        /// <summary>
        /// Changes only what is shown. The badge always shows the default multiplier, whatever the
        /// current selection is.
        /// </summary>
        public void FakeDefaultBetUi()
        {
            PkSpinBetControls.SetSpinBetMultiplier(CurrentBetMultiplier, withEffect: false);
            PkWheel.SetMultiplierBadge(DEFAULT_MULTIPLIER, false, _isFeatureFlagOn);
            PkWheel.FakeBadgeRemovalOnSegments();
        }

        public void SyncWheelVisualAfterSwitch()
        {
            InstantUpdateGameElements(withEffects: false);
        }

        /// <summary>
        /// Unlike ResetToDefaultBet, this also resets the analytics baseline, so the next change is
        /// compared against 1.
        /// </summary>
        public void ResetToFirstMultiplier()
        {
            _lastMultiplierUsed = DEFAULT_MULTIPLIER;
            SetMultiplier(DEFAULT_MULTIPLIER);
        }

        private void InstantUpdateGameElements(bool withEffects)
        {
            // Starts both UI updates together. Neither waits for the other, and Done closes the
            // combined promise.
            Promise.All(
                PkSpinBetControls.SetSpinBetMultiplier(CurrentBetMultiplier, withEffects),
                PkWheel.UpdateWheel(CurrentWheelBetMultiplier, withEffects, BetWasIncreased, _isFeatureFlagOn)).Done();
        }

        /// <summary>
        /// Does nothing while the flag is off, so the mock selection stays. A multiplier missing
        /// from the array falls back to index 0.
        /// </summary>
        private void SetMultiplier(int multiplier)
        {
            if (_isFeatureFlagOn)
            {
                CurrentMultiplierIndex = GetMultiplierIndexForBetMultiplier(_wheelBetMultipliers, multiplier);

                CurrentWheelBetMultiplier = _wheelBetMultipliers[CurrentMultiplierIndex];
                CurrentBetMultiplier = CurrentWheelBetMultiplier.Multiplier;
                BetMultiplierChanged.SafeInvoke(CurrentWheelBetMultiplier);
            }
        }

        /// <summary>
        /// Whatever the entry's own multiplier is, CurrentBetMultiplier reports 1 on this path.
        /// </summary>
        private void SetNoMultiplier(WheelBetMultiplier wheelBetMultiplier)
        {
            CurrentMultiplierIndex = 0;
            CurrentWheelBetMultiplier = wheelBetMultiplier;
            CurrentBetMultiplier = DEFAULT_MULTIPLIER;
            BetMultiplierChanged.SafeInvoke(CurrentWheelBetMultiplier);
        }

        private int GetCurrentMaxMultiplier(WheelBetMultiplier[] wheelBetMultipliers)
        {
            if (wheelBetMultipliers == null || wheelBetMultipliers.Length <= 0) return 0;
            return wheelBetMultipliers.Max(m => m.Multiplier);
        }

        private void SubscribeToSpinEvents()
        {
            CkmClient.SpinWheelResponse -= OnSpinWheelResponseReceived;
            CkmClient.SpinWheelResponse += OnSpinWheelResponseReceived;
        }

        private void UnsubscribeFromSpinEvents()
        {
            CkmClient.SpinWheelResponse -= OnSpinWheelResponseReceived;
        }

        private void SubscribeToBetControlsEvents()
        {
            PkSpinBetControls.IncreaseBetRequest -= OnRaiseBetRequested;
            PkSpinBetControls.IncreaseBetRequest += OnRaiseBetRequested;

            PkSpinBetControls.DecreaseBetRequest -= OnDeclineBetRequested;
            PkSpinBetControls.DecreaseBetRequest += OnDeclineBetRequested;
        }

        private void UnsubscribeFromBetControlsEvents()
        {
            PkSpinBetControls.IncreaseBetRequest -= OnRaiseBetRequested;
            PkSpinBetControls.DecreaseBetRequest -= OnDeclineBetRequested;
        }

        /// <summary>
        /// Cycles upward and wraps to the first entry after the last one.
        /// </summary>
        private void OnRaiseBetRequested()
        {
            var nextIndex = GetNextIndex();
            SetMultiplierByIndex(nextIndex, withEffect: true);
        }

        /// <summary>
        /// Cycles downward and wraps to the last entry before the first one.
        /// </summary>
        private void OnDeclineBetRequested()
        {
            var previousIndex = GetPreviousIndex();
            SetMultiplierByIndex(previousIndex, withEffect: true);
        }


        /// <summary>
        /// Selection state changes immediately. The stream gets the value only after the controls'
        /// promise resolves. An index outside the array returns false and changes nothing.
        /// </summary>
        private bool SetMultiplierByIndex(int betIndex, bool withEffect)
        {
            int multiplier;
            bool indexExists = TryGetMultiplierByIndex(_wheelBetMultipliers, betIndex, out multiplier);

            if (indexExists)
            {
                SetMultiplier(multiplier);

                PkSpinBetControls.SetSpinBetMultiplier(multiplier, withEffect)
                    .Done(() =>
                    {
                        _changeBetRequestsStream.OnNext(multiplier);
                    });
            }

            return indexExists;
        }

        /// <summary>
        /// Runs after the throttle window. BetWasIncreased is read after OnBetMultiplierChanged has
        /// updated _previousMultiplier. The wheel uses the current selection, not the argument.
        /// </summary>
        private void OnThrotthledUpdateBetRequest(int multiplier)
        {
            SaveManager.LastBetMultiplier = multiplier;
            OnBetMultiplierChanged(multiplier);

            PkWheel.UpdateWheel(CurrentWheelBetMultiplier, true, BetWasIncreased, _isFeatureFlagOn);
        }

        private int GetNextIndex()
        {
            var index = CurrentMultiplierIndex;

            // With three entries, index 2 wraps to 0, and index 0 goes to 1.
            if (index + 1 > _currentMaximumIndex)
                index = 0;
            else
                index += 1;

            return index;
        }

        private int GetPreviousIndex()
        {
            var index = CurrentMultiplierIndex;

            // With three entries, index 0 wraps to 2.
            if (index - 1 < 0)
                index = _currentMaximumIndex;
            else
                index -= 1;

            return index;
        }

        /// <summary>
        /// Returns false with 0 for a null or empty array, and false with -1 for an index outside
        /// it. The loop is equivalent to a bounds check.
        /// </summary>
        private bool TryGetMultiplierByIndex(WheelBetMultiplier[] multipliers, int index, out int multiplier)
        {
            if (multipliers == null || multipliers.Length == 0)
            {
                multiplier = 0;
                return false;
            }

            for (var i = 0; i < multipliers.Length; i++)
            {
                if (i == index)
                {
                    multiplier = multipliers[i].Multiplier;
                    return true;
                }
            }

            multiplier = -1;
            return false;
        }

        /// <summary>
        /// A null input gives an empty array. The wheels are mapped in order, one entry each.
        /// </summary>
        private WheelBetMultiplier[] CreateMultipliersFromBetsData(BetWheelsData betsData)
        {
            if (betsData == null)
            {
                return new WheelBetMultiplier[0];
            }

            var multiplierInfos = new WheelBetMultiplier[betsData.Wheels.Length];

            for (int i = 0; i < betsData.Wheels.Length; i++)
            {
                BetWheel betWheel = betsData.Wheels[i];
                multiplierInfos[i] = new WheelBetMultiplier(betWheel.BetMultiplier, betWheel.SpinCost, betWheel.Wheel.Slots);
            }

            return multiplierInfos;
        }

        /// <summary>
        /// The first match wins. No match, or an empty array, gives 0.
        /// </summary>
        private int GetMultiplierIndexForBetMultiplier(WheelBetMultiplier[] multipliers, int betMultiplier)
        {
            int index = 0; //default

            if(multipliers == null || multipliers.Length == 0)
                return index;

            for (int i = 0; i < multipliers.Length; i++)
            {
                WheelBetMultiplier multiplier = multipliers[i];

                if (multiplier.Multiplier == betMultiplier)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// The saved bet is kept only if it still exists. For example, a saved 10 against entries
        /// 1, 2 and 5 gives 1. With the flag off the result is always 1.
        /// </summary>
        private int LoadLastBetOrDefault(WheelBetMultiplier[] existingMultipliers)
        {
            if (_isFeatureFlagOn)
            {
                int lastBetMultiplier = SaveManager.LastBetMultiplier;

                foreach (WheelBetMultiplier multiplier in existingMultipliers)
                {
                    if (multiplier.Multiplier == lastBetMultiplier)
                    {
                        //can use last bet multiplier
                        return lastBetMultiplier;
                    }
                }
            }

            return DEFAULT_MULTIPLIER;
        }

        private void OnSpinWheelResponseReceived(SpinWheelResponse spinResponse)
        {
            //Analitycs
            if (spinResponse == null || !spinResponse.IsValid)
            {
                return;
            }

            if (spinResponse.Multiplier <= 1)
            {
                //no analytics for 1x spins
                return;
            }

            var multiplier = spinResponse.Multiplier;
            // The cost is looked up by the spin's own multiplier, not by the current selection,
            // and falls back to 1.
            var spinsCost = GetSpinsCoastForMultiplier(multiplier, _wheelBetMultipliers);

            // The winning segment is looked up by SlotId in the currently selected entry's
            // economy.
            var winSegment = CurrentWheelBetMultiplier.GetEconomyById(spinResponse.SlotId);
            var winEconomyType = winSegment.EconomyType;
            var winAmount = winSegment.Parameter1;

            if (multiplier > 1)
            {
                // -1 is logged when the winning segment is not Golden.
                int tournamentPoints = -1;
                if (winEconomyType == WheelEconomyType.Golden)
                {
                    TournamentsHelper.TryGetTournamentPointsEarnedByActionType(spinResponse, TournamentActionDetalied.GoldenWedge, out tournamentPoints);
                }

                AnalyticsManager.LogSpinEnd(multiplier, spinsCost, winEconomyType, winAmount, CurrentMaxBetMultiplier, tournamentPoints);
            }
        }

        private int GetSpinsCoastForMultiplier(int multiplier, WheelBetMultiplier[] multipliers)
        {
            var multiplierInfo = multipliers.FirstOrDefault(wbm => wbm.Multiplier == multiplier);
            return multiplierInfo == null ? DEFAULT_SPINS_COST : multiplierInfo.SpinsCost;
        }

        /// <summary>
        /// The previous value is updated even when it equals the new one, so BetWasIncreased then
        /// reads false. Analytics are skipped for such repeats.
        /// </summary>
        private void OnBetMultiplierChanged(int multiplier)
        {
            _previousMultiplier = _lastMultiplierUsed;
            _lastMultiplierUsed = multiplier;

            if (_previousMultiplier == _lastMultiplierUsed) return;

            AnalyticsManager.LogMultiplierChanged(_previousMultiplier, _lastMultiplierUsed, CurrentMaxBetMultiplier);
        }
    }
}
