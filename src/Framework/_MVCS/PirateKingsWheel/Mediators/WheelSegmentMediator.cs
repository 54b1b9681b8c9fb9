/*
 * Controls one segment of the spin wheel. ApplyEconomy sets the segment's label, icon and economy
 * type; gameplay events then swap non-cash segments to another economy and back.
 * OriginalEconomyType keeps what ApplyEconomy set, while CurrentEconomyType follows each swap and
 * decides whether the double hit icon is shown. That icon is recomputed when the powerup activates
 * or deactivates, when a swap animation ends, and when a non-cash economy is applied. All
 * subscriptions are made in OnRegister and removed in OnRemove.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Game.Events;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    public class WheelSegmentMediator : Mediator
    {
        /// <summary>
        /// Type given by the last ApplyEconomy call; reset events swap the segment back to it.
        /// </summary>
        public WheelEconomyType OriginalEconomyType { get; private set; }

        /// <summary>
        /// Starts equal to OriginalEconomyType and changes with each swap.
        /// </summary>
        public WheelEconomyType CurrentEconomyType { get; private set; }

        /// <summary>
        /// Any non-cash type counts as special; once a segment's current type is Cash, spin mode
        /// changes and resets skip it.
        /// </summary>
        public bool IsSpecialEconomy => CurrentEconomyType != WheelEconomyType.Cash;

        [Inject]
        public IPirateKingsGameplayEventBus GameplayEvents { get; set; }

        [Inject]
        public WheelSegmentEconomyIcons EconomyIcons { get; set; }

        [Inject]
        public WheelSegmentView View { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        private WheelEconomyType _defaultSegmentEconomyType;

        public override void OnRegister()
        {
            base.OnRegister();
            // Removed and then added, so a repeated OnRegister attaches the handler only once;
            // when the swap animation ends, the double hit icon is recomputed for the new type.
            View.ExchangeAnimationEnded -= SetDoubleHitPowerupIcon;
            View.ExchangeAnimationEnded += SetDoubleHitPowerupIcon;
            SubscribeToGameplayEvents();
            SubscribeToDoubleHitPowerup();
        }

        private void SubscribeToDoubleHitPowerup()
        {
            // The as cast yields null when the manager returns nothing or an object of another
            // class, and in that case nothing is subscribed.
            var doubleHit = PowerupManager.GetPowerUp(PowerupType.DoubleHit) as DoubleHitPowerup;
            if (doubleHit != null)
            {
                doubleHit.Deactivated += SetDoubleHitPowerupIcon;
                doubleHit.Activated += OnDoubleHitPowerupActivated;
            }
        }

        /// <summary>
        /// Adapts the Activated event, which passes the powerup type, to the parameterless icon
        /// refresh.
        /// </summary>
        private void OnDoubleHitPowerupActivated(PowerupType doubleHit)
        {
            SetDoubleHitPowerupIcon();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.ExchangeAnimationEnded -= SetDoubleHitPowerupIcon;
            UnsubscribeFromGameplayEvents();
            UnsubscribeFromDoubleHitPowerup();
        }

        private void UnsubscribeFromDoubleHitPowerup()
        {
            var doubleHit = PowerupManager.GetPowerUp(PowerupType.DoubleHit) as DoubleHitPowerup;
            if (doubleHit != null)
            {
                doubleHit.Deactivated -= SetDoubleHitPowerupIcon;
                doubleHit.Activated -= OnDoubleHitPowerupActivated;
            }
        }

        private void SubscribeToGameplayEvents()
        {
            GameplayEvents.PirateKingsButtonSpinModeChanged -= OnPirateKingsButtonSpinModeChanged;
            GameplayEvents.PirateKingsButtonSpinModeChanged += OnPirateKingsButtonSpinModeChanged;

            GameplayEvents.PirateKingsButtonSpinModeReset -= OnPirateKingsButtonSpinModeReset;
            GameplayEvents.PirateKingsButtonSpinModeReset += OnPirateKingsButtonSpinModeReset;

            GameplayEvents.CashWheelCampaignEnded -= OnCashWheelCampaignEnded;
            GameplayEvents.CashWheelCampaignEnded += OnCashWheelCampaignEnded;
        }

        private void UnsubscribeFromGameplayEvents()
        {
            GameplayEvents.PirateKingsButtonSpinModeChanged -= OnPirateKingsButtonSpinModeChanged;
            GameplayEvents.PirateKingsButtonSpinModeReset -= OnPirateKingsButtonSpinModeReset;
            GameplayEvents.CashWheelCampaignEnded -= OnCashWheelCampaignEnded;
        }

        private void OnPirateKingsButtonSpinModeChanged(WheelEconomyType economyType)
        {
            // Cash segments keep their values; only special segments take on the new economy.
            if (!IsSpecialEconomy)
            {
                return;
            }

            ExchangeEconomyType(economyType);
        }

        private void OnPirateKingsButtonSpinModeReset()
        {
            if (!IsSpecialEconomy)
            {
                return;
            }

            ExchangeEconomyType(OriginalEconomyType);
        }

        private void ExchangeEconomyType(WheelEconomyType economyType)
        {
            // The double hit icon belongs only to Attack, so it is hidden before the segment
            // leaves Attack. SetDoubleHitPowerupIcon turns it back on after the animation if the
            // new type is Attack and the powerup is active.
            if (CurrentEconomyType == WheelEconomyType.Attack)
            {
                View.SetDoubleHitPowerupIcon(false);
            }
            CurrentEconomyType = economyType;
            var icon = GetIconForEconomyType(economyType);
            // The label is built for the new type with a second argument of 0.
            var text = GetTextForEconomy(economyType);
            View.PlayExchangeAnimation(icon, text);
        }

        public void SetSkin(Texture2D skinTexture)
        {
            View.SetSkin(skinTexture);
        }

        public void SetSkin(Material skinMaterial)
        {
            View.SetSkin(skinMaterial);
        }

        /// <summary>
        /// Example: a Cash economy gets its label as numeric text and no icon. An Attack economy
        /// gets alphabetic text, the Attack icon, and the double hit icon if that powerup is
        /// active.
        /// </summary>
        public void ApplyEconomy(WheelSegmentEconomy segmentEconomy)
        {
            OriginalEconomyType = segmentEconomy.EconomyType;
            CurrentEconomyType = segmentEconomy.EconomyType;

            var currentSegmentLabel = segmentEconomy.LabelText;
            var isNumericText = segmentEconomy.EconomyType == WheelEconomyType.Cash;

            if (isNumericText)
            {
                View.SetNumericText(currentSegmentLabel);
                View.SetNoIcon();
            }
            else
            {
                View.SetAlphabeticText(currentSegmentLabel);
                var currentSegmentMainIcon = GetIconForEconomyType(segmentEconomy.EconomyType);
                View.SetIcon(currentSegmentMainIcon);
                SetDoubleHitPowerupIcon();
            }
        }

        private void SetDoubleHitPowerupIcon()
        {
            var doubleHit = PowerupManager.GetPowerUp(PowerupType.DoubleHit);
            // Shown only when the powerup exists, is active, and the segment's current type is
            // Attack. For example, an Attack segment swapped to another type by spin mode shows no
            // icon until a reset swaps it back.
            var isActive = doubleHit != null && doubleHit.IsActive && CurrentEconomyType == WheelEconomyType.Attack;
            View.SetDoubleHitPowerupIcon(isActive);
        }

        public Material GetSegmentMaterial()
        {
            // Unity's Renderer.material returns this renderer's own material instance, so changes
            // to it affect only this segment.
            return View.SegmentMeshRenderer.material;
        }

        private Sprite GetIconForEconomyType(WheelEconomyType economyType)
        {
            var icon = EconomyIcons[economyType];
            return icon;
        }

        private string GetTextForEconomy(WheelEconomyType economyType)
        {
            return WheelSegmentEconomy.GetLabelTextForEconomyType(economyType, 0);
        }

        /// <summary>
        /// Only segments whose current type is Cash play the end animation; special segments are
        /// left as they are.
        /// </summary>
        private void OnCashWheelCampaignEnded()
        {
            if (CurrentEconomyType != WheelEconomyType.Cash)
            {
                return;
            }

            View.PlayCashWheelEndAnimation();
        }
    }
}
