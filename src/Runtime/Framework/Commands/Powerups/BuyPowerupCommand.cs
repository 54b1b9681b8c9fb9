/*
 * Runs a powerup purchase. Execute retains the command, locks input, shows a loader and looks up
 * the powerup for the clicked type. It then hands the powerup to PurchasePowerup, which by default
 * logs analytics and starts a shop purchase with OnPurchaseEnd as the callback. A valid response
 * plays a purchase effect, and OnFxComplete then reports success and releases. An invalid response
 * reports failure, shows a message and fails. Release and Fail both hide the loader and undo the
 * input lock, and subclasses override PurchasePowerup while reusing the callbacks and the captured
 * click data.
 */
using Assets.Scripts.GUI;
using Assets.Scripts.Utils;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using PirateKings.Input;
using strange.extensions.command.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Commands.Powerups
{
    public class BuyPowerupCommand : Command
    {
        [Inject] public PowerupFxManager PowerupFxManager { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public IPowerupsEventBus PowerupsEventBus { get; set; }
        [Inject] public IPowerupManager PowerupManager { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }

        private InputLockObject _inputLock;

        /// <summary>
        /// Captured at construction and read by the callbacks long after Execute returns, including
        /// by subclasses.
        /// </summary>
        protected readonly BuyPowerupButtonClickSignalData _powerupData;

        public BuyPowerupCommand(BuyPowerupButtonClickSignalData data)
        {
            _powerupData = data;
        }

        public override void Execute()
        {
            // Keeps the command alive after Execute returns, since the purchase completes through
            // callbacks; it ends only through Release or Fail.
            Retain();

            LockInput();

            PopupManager.ShowLoader();

            var powerup = PowerupManager.GetPowerUp(_powerupData.PowerupType);
            PurchasePowerup(powerup);
        }

        /// <summary>
        /// Overrides must eventually reach OnPurchaseEnd, OnFxComplete, Release or Fail, otherwise
        /// the retained command, loader and input lock stay in place.
        /// </summary>
        protected virtual void PurchasePowerup(PowerupBase powerup)
        {
            AnalyticsManager.LogInAppMultiplierAndDuration(powerup);

            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(powerup.PremiumItemID, InAppType.Powerup, _powerupData.PurchaseTriggerType, string.Empty, OnPurchaseEnd, true, string.Empty);
        }

        /// <summary>
        /// Release and Fail both undo the loader and input lock from Execute before handing back to
        /// the base command.
        /// </summary>
        public override void Release()
        {
            PopupManager.HideLoader();
            UnlockInput();

            base.Release();
        }

        public override void Fail()
        {
            PopupManager.HideLoader();
            UnlockInput();

            base.Fail();
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Buy powerup", "Buy powerup", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        /// <summary>
        /// Result callback for the purchase; a valid response routes to an effect whose completion
        /// ends the command, an invalid one ends it at once with Fail.
        /// </summary>
        protected virtual void OnPurchaseEnd(InAppPurchaseResponse response)
        {
            PopupManager.HideLoader();
            if (response.IsValid)
            {
                switch (_powerupData.PowerupType)
                {
                    case PowerupType.MinersSpeed:
                        {
                            // Only MinersSpeed reports the animation start first and plays its own
                            // animation, which takes no center callback.
                            PowerupsEventBus.ReportBeforePowerupAnimationBegins(_powerupData.PowerupType);
                            PowerupFxManager.PlayFastMinersPurchaseAnimation(OnFxComplete);

                            break;
                        }
                    default:
                        {
                            // The center callback is an empty hook here; OnFxComplete is what ends
                            // the command.
                            PowerupFxManager.PlayStorePowerupPurchasedFx(_powerupData.PowerupIcon, _powerupData.PowerupType, OnBottleAnimationOnReachedCenter, OnFxComplete);

                            break;
                        }
                }
            }
            else
            {
                PowerupsEventBus.ReportPowerupPurchaseFailed(_powerupData.PowerupType);
                JellySingletonHolder<GUIManager, GUIManager>.Instance.FinalizePurchaseProcess();

                PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 3f);
                // Fail hides the loader again and unlocks input.
                Fail();
            }
        }

        protected void OnBottleAnimationOnReachedCenter()
        {
        }

        /// <summary>
        /// Reached only after an effect finishes; reports success, then Release hides the loader
        /// and unlocks input.
        /// </summary>
        protected void OnFxComplete()
        {
            PowerupsEventBus.ReportPowerupSucccessfullyPurchased(_powerupData.PowerupType);

            Release();
        }
    }
}
