/*
 * Buys a promo popup bundle. Execute retains the command, locks input, copies the package id and
 * bundle items from the injected signal, and starts a special-bundle shop purchase with
 * OnBundlePurchaseComplete as the callback. A valid response plays the special offer animation,
 * and its finish handler refreshes coins, spins, cash and shields in the game UI, reports the
 * bundle purchase and releases. A non-cancel error shows a failure message, reports a failed
 * in-app purchase and fails, while a cancellation releases quietly. Error, Canceled and Success
 * all unlock input and drop the animation-end subscription before ending.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.FX;
using PirateKings.Game.Events;
using PirateKings.Input;
using PirateKings.InAppPurchase;
using strange.extensions.command.impl;
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Framework.Commands.Popups
{
    public class PurchasePromoPopupBundleCommand : Command
    {
        private InputLockObject _inputLock;

        /// <summary>
        /// Copied from the signal in Execute and used by the purchase and animation callbacks.
        /// </summary>
        private string _packageId;
        private List<BundleItem> _bundleItems;

        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public IPirateKingsGameplayEventBus GameplayEvents { get; set; }
        [Inject] public IPirateKingsAnimationsEventBus AnimationEvents { get; set; }
        [Inject] public IPremiumStoreFxManager StoreFxManager { get; set; }
        [Inject] public CKMClient CkmClient { get; set; }

        [Inject] public PurchasePromoPopupBundleSignal SourceSignal { get; set; }

        public override void Execute()
        {
            Retain();
            LockInput();

            _packageId = SourceSignal.PremiumPackageId;
            _bundleItems = SourceSignal.BundleItems;

            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(_packageId, InAppType.SpecialBundle, PurchaseTriggerType.Store, string.Empty, OnBundlePurchaseComplete, false, string.Empty);
        }

        /// <summary>
        /// Error, Canceled and Success differ only in ending with Fail or Release.
        /// </summary>
        private void Error()
        {
            UnlockInput();
            UnsubscribeFromEvents();
            Fail();
        }

        private void Canceled()
        {
            UnlockInput();
            UnsubscribeFromEvents();
            Release();
        }

        private void Success()
        {
            UnlockInput();
            UnsubscribeFromEvents();
            Release();
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Purchase Promo Bundle", "Play purchase animation", true));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        private void UnsubscribeFromEvents()
        {
            // Removing a handler that is not attached leaves a C# event unchanged, so this step is
            // harmless on every ending path.
            AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnBundleAnimationFinished;
        }

        private void OnBundlePurchaseComplete(InAppPurchaseResponse response)
        {
            // The loading icon is hidden for every outcome before branching.
            JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();

            if (response.IsValid)
            {
                StoreFxManager.PlaySpecialOfferAnimation(_bundleItems, OnBundleAnimationFinished);
            }
            else
            {
                // A cancellation shows no message and reports nothing, and the command releases
                // instead of failing.
                if (response.ErrorCode != ErrorCodeType.PurchaseCancelled)
                {
                    PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 2f);
                    GameplayEvents.ReportInAppPurchaseComplete(false);

                    Error();
                }
                else
                {
                    Canceled();
                }
            }
        }

        /// <summary>
        /// Only SlotMachineCoin items are added directly, with Amount cast to int, and every other
        /// item type passes through the switch unchanged. Spins, cash and shields are instead set
        /// from the client's latest player image. For example, a bundle of 500 coins and 10 spins
        /// adds 500 coins, then sets the spin bar to LatestPlayerImage.Spins.
        /// </summary>
        private void UpdateUserResourcesAmongTheGame()
        {
            foreach (var item in _bundleItems)
            {
                var itemType = item.Valuable;

                switch (itemType)
                {
                    case PlayerResourceType.SlotMachineCoin:
                        {
                            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins((int)(item.Amount));
                            break;
                        }
                }
            }

            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, true, false);
            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ShowAndUpdateButton();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(CkmClient.LatestPlayerImage.Shields, false);
        }

        private void OnBundleAnimationFinished()
        {
            // Removed before the resource update, so a later animation-end event does not run this
            // handler again through the subscription.
            AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnBundleAnimationFinished;

            UpdateUserResourcesAmongTheGame();

            // Reads the items and the one-time flag from the signal again instead of from the
            // copied field.
            GameplayEvents.ReportPromoPopupBundlePurchased(SourceSignal.BundleItems, SourceSignal.IsOneTimeOffer);
            Success();
        }
    }
}
