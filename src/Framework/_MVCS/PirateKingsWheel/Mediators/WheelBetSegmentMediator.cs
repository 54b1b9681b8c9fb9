/*
 * Drives one wheel bet segment's view from a segment economy. It picks a display mode (cash, cash
 * shield, golden, or an action such as attack, steal, spins or shield) and switches the matching
 * labels, icons, badge and golden wedge on or off. ApplyBetMultiplier and ApplyEconomy set the
 * segment at once with the animator off, stopping particles for each listed type.
 * ApplyBetMultiplierWithAnimation turns the animator on and plays label, badge or shield effects
 * instead. The instant path stores the economy's label text and type flags before the mode methods
 * read them, while the animated path tracks whether the cash shield effect is showing.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    public class WheelBetSegmentMediator : Mediator
    {
        [Inject]
        public WheelSegmentEconomyIcons EconomyIcons { get; set; }
        [Inject]
        public WheelBetSegmentView View { get; set; }

        public WheelEconomyType CurrentEconomyType { get; private set; }

        /// <summary>
        /// Label text of the last applied economy, written by both entry points and read when an
        /// action, shield or golden label is filled.
        /// </summary>
        private string _labelText;
        /// <summary>
        /// Set by GetSegmentEconomyType; only the instant cash mode reads it to decide whether the
        /// cash shield icon is shown.
        /// </summary>
        private bool _isCashShield;
        private bool _isGolden;
        private bool _isNumeric;

        /// <summary>
        /// Set only by SetInCashShieldMode and cleared by the animated cash and golden modes, which
        /// then hide the shield through its effect instead of hiding the static icon.
        /// </summary>
        private bool _cashShieldIsVisible;

        public void SetSkin(Texture2D skinTexture)
        {
            View.SetSkin(skinTexture);
        }

        public void SetSkin(Material skinMaterial)
        {
            View.SetSkin(skinMaterial);
        }

        public void FakeMultiplierBadgeRemoval()
        {
            View.HideMutiplierBadgeIcon();
        }

        /// <summary>
        /// Shows the badge only for the four action types with a multiplier above 1, e.g. 3 gives
        /// the text "x3". A multiplier of 1, or a cash or golden economy, hides it. The rest of the
        /// segment is then set by ApplyEconomy.
        /// </summary>
        public void ApplyBetMultiplier(int multiplier, int spinCost, WheelSegmentEconomy economy)
        {
            // Turns the animator off before the effect-free updates below.
            View.SetAnimatorActive(false);

            switch (economy.EconomyType)
            {
                case WheelEconomyType.Attack:
                case WheelEconomyType.Steal:
                case WheelEconomyType.Spins:
                case WheelEconomyType.Shield:
                    if (multiplier > 1)
                    {
                        var multiplierText = string.Format("x{0}", multiplier);
                        View.SetMultiplierBadgeText(multiplierText);
                        View.ShowMultiplierBadgeIcon();
                    }
                    else
                    {
                        View.HideMutiplierBadgeIcon();
                    }
                    break;
                default:
                    View.HideMutiplierBadgeIcon();
                    break;
            }
            ApplyEconomy(economy);
        }

        /// <summary>
        /// GetSegmentEconomyType must run first, because cash mode reads _isCashShield and action
        /// mode reads _labelText. A type not listed here only updates those fields and leaves the
        /// view unchanged.
        /// </summary>
        public void ApplyEconomy(WheelSegmentEconomy segmentEconomy)
        {
            GetSegmentEconomyType(segmentEconomy);
            switch (segmentEconomy.EconomyType)
            {
                case WheelEconomyType.Cash:
                case WheelEconomyType.CashShield:
                    SetInCashModeNoEffects(segmentEconomy.Parameter1);
                    break;
                case WheelEconomyType.Attack:
                case WheelEconomyType.Steal:
                case WheelEconomyType.Spins:
                case WheelEconomyType.Shield:
                    SetInActionModeNoEffects(segmentEconomy);
                    break;
                case WheelEconomyType.Golden:
                    SetInGoldenModeNoEffects(segmentEconomy.Parameter1);
                    break;
            }
        }

        /// <summary>
        /// Hides the regular label and main icon and shows Parameter1 as the golden cash amount.
        /// Unlike the animated golden mode, it does not write the golden label text.
        /// </summary>
        private void SetInGoldenModeNoEffects(long cash)
        {
            View.StopAllParticels();
            View.SetActiveLabel(false);
            View.HideSegementMainIcon();
            View.SetActiveGoldenLabel(true);
            View.SetGoldCash(cash);
            View.SetGoldenWedge(true);
        }

        private void SetInActionModeNoEffects(WheelSegmentEconomy segmentEconomy)
        {
            View.StopAllParticels();
            View.SetGoldenWedge(false);
            View.SetActiveLabel(true);
            View.SetLabelText(_labelText);
            View.HideCashShieldIcon();
            var currentSegmentMainIcon = GetIconForEconomyType(segmentEconomy.EconomyType);
            View.SetIcon(currentSegmentMainIcon);
        }

        /// <summary>
        /// Used for both Cash and CashShield, which differ here only in whether the cash shield
        /// icon is shown.
        /// </summary>
        private void SetInCashModeNoEffects(long cash)
        {
            View.StopAllParticels();
            View.SetActiveLabel(true);
            View.SetActiveGoldenLabel(false);
            View.SetGoldenWedge(false);
            View.HideSegementMainIcon();
            View.SetCash(cash);
            if (_isCashShield)
            {
                View.ShowCashShieldIcon();
            }
            else
            {
                View.HideCashShieldIcon();
            }
        }

        /// <summary>
        /// Unlike the instant path, Cash and CashShield get separate modes here. betWasIncreased
        /// becomes the playForward flag for the label effect, and Shield gets no badge handling.
        /// </summary>
        public void ApplyBetMultiplierWithAnimation(int multiplier, int spinCost, WheelSegmentEconomy economy, bool betWasIncreased)
        {
            // This path never calls GetSegmentEconomyType, so only the label text is refreshed;
            // _isCashShield keeps whatever the last instant apply set.
            _labelText = economy.LabelText;
            View.SetAnimatorActive(true);
            switch (economy.EconomyType)
            {
                case WheelEconomyType.Attack:
                case WheelEconomyType.Steal:
                case WheelEconomyType.Spins:
                    SetInAttackStealSpinMode(multiplier, economy.EconomyType);
                    break;
                case WheelEconomyType.Cash:
                    SetInCashMode(betWasIncreased, economy.Parameter1);
                    break;
                case WheelEconomyType.CashShield:
                    SetInCashShieldMode(betWasIncreased, economy.Parameter1);
                    break;
                case WheelEconomyType.Golden:
                    SetInGoldMode(betWasIncreased, economy.Parameter1);
                    break;
                case WheelEconomyType.Shield:
                    SetInShieldMode();
                    break;
                default:
                    View.HideMutiplierBadgeIcon();
                    break;
            }
        }

        /// <summary>
        /// Returns nothing; it records label text and type flags in fields for the mode methods to
        /// read.
        /// </summary>
        private void GetSegmentEconomyType(WheelSegmentEconomy segmentEconomy)
        {
            _labelText = segmentEconomy.LabelText;
            _isGolden = segmentEconomy.EconomyType == WheelEconomyType.Golden;
            _isCashShield = segmentEconomy.EconomyType == WheelEconomyType.CashShield;
            _isNumeric = segmentEconomy.EconomyType == WheelEconomyType.Cash ||
                         segmentEconomy.EconomyType == WheelEconomyType.Golden ||
                         segmentEconomy.EconomyType == WheelEconomyType.CashShield;
        }

        public Material GetSegmentMaterial()
        {
            // In Unity, reading Renderer.material gives this renderer its own material instance,
            // so edits to the returned material affect only this segment.
            return View.SegmentMeshRenderer.material;
        }

        private Sprite GetIconForEconomyType(WheelEconomyType economyType)
        {
            // Looks up the sprite in the injected icon set, keyed by economy type.
            var icon = EconomyIcons[economyType];
            return icon;
        }

        private void SetInGoldMode(bool playForward, long cashAmount)
        {
            View.HideSegementMainIcon();
            // If the shield effect is playing, hide it through the effect and clear the flag;
            // otherwise hide the static shield icon.
            if (_cashShieldIsVisible)
            {
                View.HideShieldIconEffect();
                _cashShieldIsVisible = false;
            }
            else
            {
                View.HideCashShieldIcon();
            }

            View.PlayLabelEffect(playForward);
            View.SetActiveLabel(false);
            View.SetActiveGoldenLabel(true);
            View.SetGoldenLabelText(_labelText);
            View.SetGoldCash(cashAmount);
            View.SetGoldenWedge(true);
        }

        /// <summary>
        /// Records the shield as visible so that a later cash or golden transition hides it through
        /// HideShieldIconEffect.
        /// </summary>
        private void SetInCashShieldMode(bool playForward, long cashAmount)
        {
            View.HideSegementMainIcon();
            View.SetCash(cashAmount);
            View.PlayLabelEffect(playForward);
            View.PlayShieldIconEffect();
            _cashShieldIsVisible = true;
            View.SetActiveLabel(true);
            View.SetGoldenWedge(false);
        }

        private void SetInCashMode(bool playForward, long cashAmount)
        {
            // Same shield hand-off as in golden mode, so leaving a cash shield segment removes its
            // shield effect.
            if (_cashShieldIsVisible)
            {
                View.HideShieldIconEffect();
                _cashShieldIsVisible = false;
            }
            else
            {
                View.HideCashShieldIcon();
            }
            View.SetActiveLabel(true);
            View.SetGoldenWedge(false);
            View.SetCash(cashAmount);
            View.HideSegementMainIcon();
            View.PlayLabelEffect(playForward);
        }

        private void SetInAttackStealSpinMode(int multiplier, WheelEconomyType economyType)
        {
            // A multiplier of 2 plays the badge effect with "x2"; 1 or less turns the badge effect
            // off.
            if (multiplier > 1)
            {
                var multiplierText = string.Format("x{0}", multiplier);
                View.SetMultiplierBadgeText(multiplierText);
                View.PlayBadgeEffect();
            }
            else
            {
                View.TurnOffBadgeEffect();
            }
            View.SetActiveLabel(true);
            View.SetActiveGoldenLabel(false);
            View.SetLabelText(_labelText);
            View.SetGoldenWedge(false);
            View.HideCashShieldIcon();
            var currentSegmentMainIcon = GetIconForEconomyType(economyType);
            View.SetIcon(currentSegmentMainIcon);
        }

        /// <summary>
        /// The badge is not touched here, so any badge left by an earlier state stays as it was.
        /// </summary>
        private void SetInShieldMode()
        {
            View.SetActiveLabel(true);
            View.SetActiveGoldenLabel(false);
            View.SetLabelText(_labelText);
            View.SetGoldenWedge(false);
            View.HideCashShieldIcon();
            var currentSegmentMainIcon = GetIconForEconomyType(WheelEconomyType.Shield);
            View.SetIcon(currentSegmentMainIcon);
        }
    }
}
