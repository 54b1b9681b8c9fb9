/*
 * Buys the current special offer bundle through the shop manager and plays its reward sequence.
 * Execute retains the command and locks input, then OnPurchaseComplete decides the outcome. On
 * success it reports the purchase, refreshes coin, spin, cash and shield displays, plays the offer
 * animation and marks one-time offers bought. The command is released only when the animation
 * event bus raises SpecialOfferAnimationSequenceEnd. A cancelled purchase unlocks input and
 * releases. Any other error shows a failure message, unlocks input and fails the command.
 */
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Game;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.InAppPurchase;
using RSG;
using PirateKings.Input;
using strange.extensions.command.impl;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.FX;
using PirateKings.Game.Events;

namespace PirateKings.Assets.Scripts.Framework.Commands.PremiumStore
{
    public class PurchaseSpecialOfferBundleCommand : Command
    {
        [Inject] public CKMClient CkmClient { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public ITopWoodBar TopBar { get; set; }
        [Inject] public IPremiumStoreFxManager StoreFxManager { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }
        [Inject] public IPirateKingsGameplayEventBus GameplayEvents { get; set; }
        [Inject] public IPirateKingsAnimationsEventBus AnimationEvents { get; set; }
        [Inject] public ISpecialOfferBundleDataManager SpecialOfferBundleManager { get; set; }

        /// <summary>
        /// Handle returned by LockInput and passed back to UnlockInput; the success, cancel and
        /// error paths all unlock with it.
        /// </summary>
        private InputLockObject _inputLock;
		
		public PurchaseSpecialOfferBundleCommand() { }

		public override void Execute()
        {
            // Retain keeps the command alive across the asynchronous purchase; every path must end
            // in Release or Fail.
            Retain();
            LockInput();

            var packageId = SpecialOfferBundleManager.PackageId;

            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(
                packageId,
                InAppType.SpecialOfferBundle,
                PurchaseTriggerType.Store,
                string.Empty,
                OnPurchaseComplete,
                false,
                SpecialOfferBundleManager.BundleAnalyticsJson);
        }

        private void Success()
        {
            UnlockInput();
            Release();
        }

        private void Error()
        {
            UnlockInput();
            Fail();
        }

        private void Canceled()
        {
            UnlockInput();
            Release();
        }
		
        private void OnPurchaseComplete(InAppPurchaseResponse response)
		{
            // The loading icon is hidden for valid and invalid responses alike.
            JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();

			if (response.IsValid)
			{
                GameplayEvents.ReportSpecialOfferPurchased(SpecialOfferBundleManager.BundleItems, SpecialOfferBundleManager.IsOneTimeOffer);
                GameplayEvents.ReportInAppPurchaseComplete(false);

                // Removing the handler before adding it leaves exactly one subscription, even if
                // this handler was already attached for this instance.
                AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnSpecialOfferAnimationSequenceEnd;
                AnimationEvents.SpecialOfferAnimationSequenceEnd += OnSpecialOfferAnimationSequenceEnd;

                UpdateUserResourcesAmongTheGame();
                // The chest animation callback only reports that the chest animation ended; the
                // command finishes when the sequence-end event subscribed above arrives.
                StoreFxManager.PlaySpecialOfferAnimation(SpecialOfferBundleManager.BundleItems, OnSpecialOfferPurchasedAnimationEnded);

                if (SpecialOfferBundleManager.IsOneTimeOffer)
                {
                    SpecialOfferBundleManager.MarkOneTimeOfferBought();
                }
            }
			else
			{
				// A cancellation releases the command normally, with no message and no purchase
				// report.
				if (response.ErrorCode == ErrorCodeType.PurchaseCancelled)
				{
                    Canceled();
				}
				else
				{
                    PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 2f);
					GameplayEvents.ReportInAppPurchaseComplete(false);
                    Error();
				}
			}
		}

        private void UpdateUserResourcesAmongTheGame()
        {
            // Only SlotMachineCoin items are applied directly to the slot machine, with the amount
            // cast to int. Spins, cash and shields are instead refreshed below from the client's
            // latest player image.
            foreach (var bundleItem in SpecialOfferBundleManager.BundleItems)
            {
                PlayerResourceType resource = bundleItem.Valuable;
                if (resource != PlayerResourceType.SlotMachineCoin)
                {
                    continue;
                }

                JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins((int)bundleItem.Amount);
            }

            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(
                (int)CkmClient.LatestPlayerImage.Spins);

            JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(
                CkmClient.LatestPlayerImage.Cash,
                true,
                false);

            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ShowAndUpdateButton();

            JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(
                CkmClient.LatestPlayerImage.Shields, false);
        }

        void OnSpecialOfferPurchasedAnimationEnded()
        {
            AnimationEvents.ReportSpecialOfferChestAnimationEnd();
        }

        private void OnSpecialOfferAnimationSequenceEnd()
        {
            // Unsubscribes before calling Success, so a later sequence-end event cannot release
            // this command a second time.
            AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnSpecialOfferAnimationSequenceEnd;
            Success();
        }
		
		private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "PurchaseSpecialOfferBundleCommand", "Play Purchase Animation", true));
        }
		
		private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }
    }
}
