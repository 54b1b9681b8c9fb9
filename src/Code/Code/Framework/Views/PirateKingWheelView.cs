/*
 * Drives the main wheel's bet-multiplier display. It relays spin start and finish events from the
 * serialized Wheel to its own StartSpinning and EndSpinning subscribers. It also pushes a
 * WheelBetMultiplier out to the per-segment mediators, the multiplier badge and the wheel itself.
 * Start must run before UpdateWheel is called with effects, because the Animator is fetched there;
 * the segment mediator cache is filled lazily by either Start or UpdateWheel. Segment index i in
 * _wheelSegments pairs with index i of the multiplier's WheelSegmentEconomies, so that list needs
 * at least SegmentCount entries.
 */
using System;

using MideRel.Extensions;

using PirateKings.Framework.Services;

using strange.extensions.mediation.impl;

using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;

using RSG;

using UnityEngine;

namespace PirateKings.Framework.Views
{
    public class PirateKingWheelView : View, GameElements.IPirateKingsWheel
    {
        [Inject]
        public IWheelBetsController WheelBetsController { get; set; }

        public event Action<bool> StartSpinning;
        public event Action<WheelSegmentEconomy> EndSpinning;

        private const string PLAY_REVERSED_ANIMATION_TRIGGER_NAME = "Play_reversed_animation";
        private const string PLAY_FORWARD_ANIMATION_TRIGGER_NAME = "Play_animation_forward";

        /// <summary>
        /// Filled once from _wheelSegments by CacheSegmentMediatorsIfNeeded, in the same order as
        /// the segments; an entry is null when that segment object has no WheelBetSegmentMediator
        /// component.
        /// </summary>
        private WheelBetSegmentMediator[] _wheelBetSegmentMediators;
        /// <summary>
        /// Replaced on each UpdateWheel call that plays effects, so only the latest promise is
        /// held.
        /// </summary>
        private Promise _wheelUpdateEffectEndPromise;
        private Animator _wheelAnimator;

        [SerializeField]
        private GameObject[] _wheelSegments;

        [SerializeField]
        private Wheel _wheel;

        [SerializeField]
        private WheelBetBadgeView _multiplierBadge;

        /// <summary>
        /// Number of wedges, taken from the serialized array; it also sets the size of the mediator
        /// cache and the bound of every per-segment loop.
        /// </summary>
        public int SegmentCount
        {
            get
            {
                return _wheelSegments.Length;
            }
        }

        public bool IsSpinning
        {
            get
            {
                return _wheel.IsSpinning;
            }
        }

        private bool _reverseEffects;

        protected override void Start()
        {
            base.Start();
            SubscribeToEvents();
            CacheSegmentMediatorsIfNeeded();

            _wheelAnimator = GetComponent<Animator>();
        }

        protected override void OnDestroy()
        {
            UnsubscribeFromEvents();
            base.OnDestroy();
        }

        /// <summary>
        /// Each handler is removed before it is added, so a repeated call does not register it
        /// twice and one spin raises each event once.
        /// </summary>
        private void SubscribeToEvents()
        {
            _wheel.OnSpinStarterd -= OnSpinStart;
            _wheel.OnSpinStarterd += OnSpinStart;
            _wheel.OnFinishSpin -= OnWheelFinishSpin;
            _wheel.OnFinishSpin += OnWheelFinishSpin;
        }

        private void UnsubscribeFromEvents()
        {
            _wheel.OnFinishSpin -= OnWheelFinishSpin;
        }

        /// <summary>
        /// Relays the wheel's spin start, along with whether it is an auto-spin, to this view's
        /// StartSpinning subscribers.
        /// </summary>
        private void OnSpinStart(bool isAutoSpin)
        {
            StartSpinning.SafeInvoke(isAutoSpin);
        }

        private void OnWheelFinishSpin(WheelSegmentEconomy economy)
        {
            EndSpinning.SafeInvoke(economy);
        }

        /// <summary>
        /// Passes straight through to the wheel; the caller's promise and response are handed on
        /// unchanged.
        /// </summary>
        public void AdjustToIsland(PlayerIsland island, WheelBetMultiplier economy, bool immediate, Promise<FinishIslandResponse> promise, FinishIslandResponse response)
        {
            _wheel.AdjustToIslandPromised(island, economy, immediate, promise, response);
        }

        private void CacheSegmentMediatorsIfNeeded()
        {
            // The null check makes the fill happen once; later calls reuse the same array.
            if(_wheelBetSegmentMediators == null)
            {
                _wheelBetSegmentMediators = new WheelBetSegmentMediator[SegmentCount];
                for (int i = 0; i < SegmentCount; i++)
                {
                    var wheelBetSegment = _wheelSegments[i].GetComponent<WheelBetSegmentMediator>();
                    _wheelBetSegmentMediators[i] = wheelBetSegment;
                }
            }
        }

        /// <summary>
        /// Hides the badge when the feature flag is off or the multiplier is 1, and shows it with
        /// its value otherwise. Example: multiplier 3, flag on, withEffects true and badge hidden
        /// plays particles and the show animation, activates the badge and writes x3. Multiplier 1
        /// with effects plays the hide animation and only clears IsVisible, leaving the object
        /// active while the animation runs.
        /// </summary>
        public void SetMultiplierBadge(int multiplier, bool withEffects, bool isFeatureFlagOn)
        {
            if(!isFeatureFlagOn || multiplier == 1)
            {
                if(withEffects)
                {
                    _multiplierBadge.PlayAnimation(inReverse: true);
                    _multiplierBadge.IsVisible = false;
                }
                else
                {
                    _multiplierBadge.SetActive(false);
                }
            }
            else
            {
                if (withEffects)
                {
                    _multiplierBadge.PlayEffects();
                    if (!_multiplierBadge.IsVisible)
                    {
                        _multiplierBadge.PlayAnimation(false);
                        _multiplierBadge.SetActive(true);
                    }
                }
                else
                {
                    _multiplierBadge.SetActive(true);
                }

                // Label, activation and visibility are set on both shown paths, so the badge ends
                // visible whether or not effects played.
                _multiplierBadge.SetLabelText(multiplier);
                _multiplierBadge.SetActive(true);
                _multiplierBadge.IsVisible = true;
            }
        }

        /// <summary>
        /// Relies on the mediator cache already being filled by Start or UpdateWheel.
        /// </summary>
        public void FakeBadgeRemovalOnSegments()
        {
            for(int i = 0; i < SegmentCount; i++)
            {
                _wheelBetSegmentMediators[i].FakeMultiplierBadgeRemoval();
            }
        }

        /// <summary>
        /// With effects, it triggers the wheel animation in the direction of the bet change, plays
        /// a sound and lets each segment animate to its new value. Without effects, it sets each
        /// segment directly and applies the economy to the wheel at once. The effect promise is
        /// resolved before it is returned, so work chained on either path continues immediately
        /// rather than after the animations.
        /// </summary>
        public IPromise UpdateWheel(WheelBetMultiplier multiplier, bool withEffects, bool betWasIncreased, bool isfeatureflagOn)
        {
            // Filled here as well, since UpdateWheel can run before Start.
            CacheSegmentMediatorsIfNeeded();

            SetMultiplierBadge(multiplier.Multiplier, withEffects, isfeatureflagOn);
            if (withEffects)
            {
                _wheelUpdateEffectEndPromise = new Promise();

                // betWasIncreased true plays the forward clip and false the reversed one; this
                // needs the Animator fetched in Start.
                _wheelAnimator.SetTrigger(betWasIncreased ? PLAY_FORWARD_ANIMATION_TRIGGER_NAME : PLAY_REVERSED_ANIMATION_TRIGGER_NAME);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelBetMultiplierWheelUpdateSound);

                for (int i = 0; i < SegmentCount; i++)
                {
                    // Segment i receives economy i, so the economies list must follow the same
                    // order as _wheelSegments.
                    _wheelBetSegmentMediators[i].ApplyBetMultiplierWithAnimation(multiplier.Multiplier, multiplier.SpinsCost, multiplier.WheelSegmentEconomies[i], betWasIncreased);
                }

                _wheelUpdateEffectEndPromise.Resolve();
                return _wheelUpdateEffectEndPromise;
            }

            for (int i = 0; i < SegmentCount; i++)
            {
                _wheelBetSegmentMediators[i].ApplyBetMultiplier(multiplier.Multiplier, multiplier.SpinsCost, multiplier.WheelSegmentEconomies[i]);
            }

            // The wheel's own economy is updated here only on the path without effects.
            _wheel.ApplyEconomyImmediate(multiplier);

            return Promise.Resolved();
        }
    }
}
