using System;
using System.Collections.Generic;
using Web_Service.ServerObjects.DataObjects;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Framework.DataTypes;
using PirateKings.InAppPurchase;
using PirateKings.Framework.DataTypes.Store;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;

namespace PirateKings.Game.Events
{
    public class PirateKingsGameplayEventBus : IPirateKingsGameplayEventBus
    {
        public event Action<bool> DoubleHitPowerupRvWatched;
        public event Action IncentiveChestUiTrigger;
        public event Action DuplicatePopupClosed;
        public event Action<Type> PopupDestoryed;
        public event Action NewAvatarPopupOpened;
        public event Action DuplicateAvatarPopupOpened;
        public event Action<bool, PirateAvatarReceiveSequenceData> NewAvatarPopupClosed;
        public event Action<long> PlayerVisualCashAmountChanged;
        public event Action<SetLanguageResponse> ServerLanguageSet;
        public event Action<int> DailyBonusCoinsCountChanged;
        public event Action<int> AvailableMiningPiratesCountChanged;
        public event Action<int> AvailableShopItemsCountChanged;
        public event Action<int> NewsAmountChanged;
        public event Action<bool> IslandHasDamagedItemsChanged;
        public event Action CurrentPlayerAvatarBeginChange;
        public event Action<PirateAvatar> CurrentPlayerAvatarChanged;
        public event Action PirateAvatarsInventoryReady;
        public event Action<float> BucketGoldLevelChanged;
        public event Action<string> SelectedPirateAvatarIconChanged;
        public event Action<string, bool, bool> PirateAvatarIconClicked;
        public event Action<string> PirateAvatarUseNowClicked;
        public event Action<BuyPirateAvatarResponse> PirateAvatarBought;
        public event Action<TransitionManager.TransitionState> CameraTransitionEnd;
        public event Action<TransitionManager.TransitionState, TransitionManager.TransitionState> CameraTransitionStart;
        public event Action MyIslandsTutorialStart;
        public event Action MyIslandsTutorialEnd;
        public event Action<string> AttackSequenceStarted;
        public event Action<string> ViewIslandSequenceStarted;
        public event Action<string> SetNewEnemyRequested;
        public event Action<TutorialManager.TutorialState, TutorialManager.TutorialState> TutorialStateChanged;
        public event Action MyPiratesMenuPageBeginClose;
        public event Action<PirateAvatarCategoryType, PirateAvatar> PirateAvatarAddedToCategory;
        public event Action FinishIslandSequenceStarted;
        public event Action FinishIslandSequenceEnd;
        public event Action<bool> TopMenuOpenStateChange;
        public event Action WheelInitiated;
        public event Action FloatingBottleClicked;
        public event Action UpdateRemaningVideosToday;
        public event Action<bool> InAppPurchaseComplete;
        public event Action<IList<BundleItem>, bool> SpecialOfferPurchased;
        public event Action<IList<BundleItem>, bool> PromoPopupBundlePurchased;
        public event Action PopupClosedClicked;
        public event Action FacebookInviteFullPopupShown;
        public event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialStateEntered;
        public event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialCurrentStateExited;
        public event Action FacebookConnectClicked;
        public event Action<PremiumItem> PremiumItemClicked;
        public event Action PromotinalNavButtonHideRequest;
        public event Action PromotinalNavButtonShowRequest;
        public event Action ShowTopRightMenu;
        public event Action HideTopRightMenu;
        public event Action ShieldsAtMax;
        public event Action<bool> SendForthShieldFlowFinished;
        public event Action<bool> ForthShieldTabOpenStateChanged;
        public event Action<bool> MenuDragEnd;
        public event Action MenuDragBegin;
        public event Action AddMatieClicked;
        public event Action<WheelEconomyType> PirateKingsButtonSpinModeChanged;
        public event Action PirateKingsButtonSpinModeReset;
        public event Action<int> WheelSwitchAnimationCompletelyEnd;
        public event Action CashWheelCampaignEnded;
        public event Action TutorialGiftClaimed;
        public event Action<int> MultipliedSpinsWin;

        public void ReportMultipliedSpinsWin(int spinsAmount)
        {
            MultipliedSpinsWin.SafeInvoke(spinsAmount);
        }

        public void ReportDoubleHitPowerupRvWatched(bool success)
        {
            DoubleHitPowerupRvWatched.SafeInvoke(success);
        }

        public void ReportWheelSwitchAnimationCompletelyEnd(int island)
        {
            WheelSwitchAnimationCompletelyEnd.SafeInvoke(island);
        }

        public void ReportPirateKingsButtonSpinModeReset()
        {
            PirateKingsButtonSpinModeReset.SafeInvoke();
        }

        public void ReportPirateKingsButtonSpinModeChanged(WheelEconomyType economyType)
        {
            PirateKingsButtonSpinModeChanged.SafeInvoke(economyType);
        }

        public void ReportSpecialOfferPurchased(IList<BundleItem> bundleItems, bool oneTimeOffer)
        {
            SpecialOfferPurchased.SafeInvoke(bundleItems, oneTimeOffer);
        }

        public void ReportPromoPopupBundlePurchased(IList<BundleItem> bundleItems, bool oneTimeOffer)
        {
            PromoPopupBundlePurchased.SafeInvoke(bundleItems, oneTimeOffer);
        }

        public void ReportCompletedIslandsTutorialStateEntered(CompletedIslandsTutorial.TutorialStates state)
        {
            CompletedIslandsTutorialStateEntered.SafeInvoke(state);
        }

        public void ReportCompletedIslandsTutorialCurrentStateExited(CompletedIslandsTutorial.TutorialStates currentState)
        {
            CompletedIslandsTutorialCurrentStateExited.SafeInvoke(currentState);
        }

        public void ReportIncentiveChestUiTrigger()
        {
            IncentiveChestUiTrigger.SafeInvoke();
        }

        public void ReportDuplicatePopupClosed()
        {
            DuplicatePopupClosed.SafeInvoke();
        }

        public void ReportFinishIslandSequenceStarted()
        {
            FinishIslandSequenceStarted.SafeInvoke();
        }

        public void ReportFinishIslandSequenceEnd()
        {
            FinishIslandSequenceEnd.SafeInvoke();
        }

        public void ReportPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar)
        {
            PirateAvatarAddedToCategory.SafeInvoke(category, avatar);
        }

        public void ReportAbstractPopupDestoryed(Type typeOfPopup)
        {
            PopupDestoryed.SafeInvoke(typeOfPopup);
        }

        public void ReportNewAvatarPopupOpened()
        {
            NewAvatarPopupOpened.SafeInvoke();
        }

        public void ReportDuplicateAvatarPopupOpened()
        {
            DuplicateAvatarPopupOpened.SafeInvoke();
        }

        public void ReportMyPiratesmenuPageBeginClose()
        {
            MyPiratesMenuPageBeginClose.SafeInvoke();
        }

        public void ReportNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarData)
        {
            NewAvatarPopupClosed.SafeInvoke(clickedUseNow, avatarData);
        }

        public void ReportTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
        {
            TutorialStateChanged.SafeInvoke(oldState, newState);
        }

        public void ReportViewIslandSequenceStarted(string pirateAvatarId)
        {
            ViewIslandSequenceStarted.SafeInvoke(pirateAvatarId);
        }

        public void ReportSetNewEnemyRequested(string pirateAvatarId)
        {
            SetNewEnemyRequested.SafeInvoke(pirateAvatarId);
        }

        public void ReportAttackSequenceStarted(string avatarId)
        {
            AttackSequenceStarted.SafeInvoke(avatarId);
        }

        public void ReportPlayerVisualCashAmountChanged(long newAmount)
        {
            PlayerVisualCashAmountChanged.SafeInvoke(newAmount);
        }

        public void ReportServerLanguageSet(SetLanguageResponse response)
        {
            ServerLanguageSet.SafeInvoke(response);
        }

        public void ReportMyIslandsTutorialStart()
        {
            MyIslandsTutorialStart.SafeInvoke();
        }

        public void ReportMyIslandsTutorialEnd()
        {
            MyIslandsTutorialEnd.SafeInvoke();
        }

        public void ReportCameraTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState)
        {
            CameraTransitionStart.SafeInvoke(startState, endState);
        }

        public void ReportCameraTransitionEnd(TransitionManager.TransitionState currentState)
        {
            CameraTransitionEnd.SafeInvoke(currentState);
        }

        public void ReportPirateAvatarIconClicked(string avatarId, bool isSelected, bool isAvailable)
        {
            PirateAvatarIconClicked.SafeInvoke(avatarId, isSelected, isAvailable);
        }

        public void ReportSelectedPirateAvatarIconChanged(string avatarId)
        {
            SelectedPirateAvatarIconChanged.SafeInvoke(avatarId);
        }

        public void ReportPirateAvatarUseNowClicked(string avatarId)
        {
            PirateAvatarUseNowClicked.SafeInvoke(avatarId);
        }

        public void ReportPirateAvatarsInventoryReady()
        {
            PirateAvatarsInventoryReady.SafeInvoke();
        }

        public void ReportBucketGoldLevelChanged(float level)
        {
            BucketGoldLevelChanged.SafeInvoke(level);
        }

        public void ReportCurrentPlayerAvatarBeginChange()
        {
            CurrentPlayerAvatarBeginChange.SafeInvoke();
        }

        public void ReportTutorialGiftClaimed()
        {
            TutorialGiftClaimed.SafeInvoke();
        }

        public void ReportCurrentPlayerAvatarChanged(PirateAvatar playerAvatar)
        {
            CurrentPlayerAvatarChanged.SafeInvoke(playerAvatar);
        }

        public void ReportDailyBonusCoinsCountChanged(int coinsCount)
        {
            DailyBonusCoinsCountChanged.SafeInvoke(coinsCount);
        }

        public void ReportAvailableMiningPiratesCountChanged(int availablePiratesCount)
        {
            AvailableMiningPiratesCountChanged.SafeInvoke(availablePiratesCount);
        }

        public void ReportAvailableShopItemsCountChanged(int availablaItemsChanged)
        {
            AvailableShopItemsCountChanged.SafeInvoke(availablaItemsChanged);
        }

        public void ReportNewsAmountChanged(int news)
        {
            NewsAmountChanged.SafeInvoke(news);
        }

        public void ReportIslandHasDamagedIslandState(bool hasDamagedItems)
        {
            IslandHasDamagedItemsChanged.SafeInvoke(hasDamagedItems);
        }

        public void ReportPirateAvatarBought(BuyPirateAvatarResponse buyPirateAvatarResponse)
        {
            PirateAvatarBought.SafeInvoke(buyPirateAvatarResponse);
        }

        public void ReportTopMenuOpenStateChange(bool isOpen)
        {
            TopMenuOpenStateChange.SafeInvoke(isOpen);
        }

        public void ReportWheelInitiated()
        {
            WheelInitiated.SafeInvoke();
        }

        public void ReportFloatingBottleClicked()
        {
            FloatingBottleClicked.SafeInvoke();
        }

        public void ReportUpdateRemaningVideosToday()
        {
            UpdateRemaningVideosToday.SafeInvoke();
        }

        public void ReportInAppPurchaseComplete(bool wasSuccessful)
        {
            InAppPurchaseComplete.SafeInvoke(wasSuccessful);
        }

        public void ReportPopupClosedClicked()
        {
            PopupClosedClicked.SafeInvoke();
        }

        public void ReportFacebookInviteFullPopupShown()
        {
            FacebookInviteFullPopupShown.SafeInvoke();
        }

        public void ReportFacebookConnectClicked()
        {
            FacebookConnectClicked.SafeInvoke();
        }

        public void ReportPromotinalNavButtonHideRequest()
        {
            PromotinalNavButtonHideRequest.SafeInvoke();
        }

        public void ReportPromotinalNavButtonShowRequest()
        {
            PromotinalNavButtonShowRequest.SafeInvoke();
        }

        public void ReportShowTopRightMenu()
        {
            ShowTopRightMenu.SafeInvoke();
        }

        public void ReportHideTopRightMenu()
        {
            HideTopRightMenu.SafeInvoke();
        }

        public void ReportShieldAtMax()
        {
            ShieldsAtMax.SafeInvoke();
        }

        public void ReportSendFourthShieldFlowFinished(bool wasSent)
        {
            SendForthShieldFlowFinished.SafeInvoke(wasSent);
        }

        public void ReportPremiumItemClicked(PremiumItem item)
        {
            PremiumItemClicked.SafeInvoke(item);
        }

        public void ReportForthShieldTabOpenStateChanged(bool isOpen)
        {
            ForthShieldTabOpenStateChanged.SafeInvoke(isOpen);
        }

        public void ReportMenuDragEnd(bool isMenuOpened)
        {
            MenuDragEnd.SafeInvoke(isMenuOpened);
        }

        public void ReportMenuDragBegin()
        {
            MenuDragBegin.SafeInvoke();
        }

        public void ReportAddMatieClicked()
        {
            AddMatieClicked.SafeInvoke();
        }

        public void ReportCashWheelCampaignEnded()
        {
            CashWheelCampaignEnded.SafeInvoke();
        }
    }
}
