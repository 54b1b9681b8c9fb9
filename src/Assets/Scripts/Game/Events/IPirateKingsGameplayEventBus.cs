/*
 * Central gameplay event bus. Every event declared here has a Report method, so code that notices
 * something calls Report and every subscriber to the matching event hears of it, without the two
 * holding references to each other. Examples include a popup closing, an avatar being bought, a
 * camera transition, a tutorial step, a purchase or a menu drag. A few Report methods are spelled
 * differently from their events, so search by meaning as well as by name. Event payloads follow
 * the order of the Report method's parameters, whose names give each argument's meaning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Web_Service.ServerObjects.DataObjects;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Framework.DataTypes;
using PirateKings.InAppPurchase;
using PirateKings.Framework.DataTypes.Store;
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Game.Events
{
    public interface IPirateKingsGameplayEventBus
    {
        /// <summary>
        /// The bool is the success flag passed to ReportDoubleHitPowerupRvWatched.
        /// </summary>
        event Action<bool> DoubleHitPowerupRvWatched;
        event Action IncentiveChestUiTrigger;
        event Action DuplicatePopupClosed;
        /// <summary>
        /// Its Report method is ReportAbstractPopupDestoryed; the Type is the type of the popup
        /// that was destroyed.
        /// </summary>
        event Action<Type> PopupDestoryed;
        event Action NewAvatarPopupOpened;
        event Action DuplicateAvatarPopupOpened;
        /// <summary>
        /// The bool is clickedUseNow, whether the player chose Use Now, and the data describes the
        /// avatar just received.
        /// </summary>
        event Action<bool, PirateAvatarReceiveSequenceData> NewAvatarPopupClosed;
        /// <summary>
        /// Carries the new displayed cash amount as a long, the same type that UpdatePlayerCash on
        /// the main menu takes.
        /// </summary>
        event Action<long> PlayerVisualCashAmountChanged;
        event Action<SetLanguageResponse> ServerLanguageSet;
        event Action<int> DailyBonusCoinsCountChanged;
        event Action<int> AvailableMiningPiratesCountChanged;
        event Action<int> AvailableShopItemsCountChanged;
        event Action<int> NewsAmountChanged;
        /// <summary>
        /// Its Report method is ReportIslandHasDamagedIslandState, and the bool tells whether the
        /// island has damaged items.
        /// </summary>
        event Action<bool> IslandHasDamagedItemsChanged;
        /// <summary>
        /// BeginChange carries nothing; CurrentPlayerAvatarChanged below carries the PirateAvatar
        /// now in use.
        /// </summary>
        event Action CurrentPlayerAvatarBeginChange;
        event Action<PirateAvatar> CurrentPlayerAvatarChanged;
        event Action PirateAvatarsInventoryReady;
        event Action<float> BucketGoldLevelChanged;
        event Action<string> SelectedPirateAvatarIconChanged;
        /// <summary>
        /// The arguments are avatarId, isSelected and isAvailable, in that order, as in
        /// ReportPirateAvatarIconClicked.
        /// </summary>
        event Action<string, bool, bool> PirateAvatarIconClicked;
        event Action<string> PirateAvatarUseNowClicked;
        event Action<BuyPirateAvatarResponse> PirateAvatarBought;
        event Action<TransitionManager.TransitionState> CameraTransitionEnd;
        /// <summary>
        /// The first state is where the camera transition starts and the second is where it ends;
        /// the end event above carries only the current state.
        /// </summary>
        event Action<TransitionManager.TransitionState, TransitionManager.TransitionState> CameraTransitionStart;
        event Action MyIslandsTutorialStart;
        event Action MyIslandsTutorialEnd;
        /// <summary>
        /// These three events pass a pirate avatar id string, not an avatar object.
        /// </summary>
        event Action<string> AttackSequenceStarted;
        event Action<string> ViewIslandSequenceStarted;
        event Action<string> SetNewEnemyRequested;
        /// <summary>
        /// Carries the old tutorial state first, then the new one.
        /// </summary>
        event Action<TutorialManager.TutorialState, TutorialManager.TutorialState> TutorialStateChanged;
        event Action MyPiratesMenuPageBeginClose;
        event Action<PirateAvatarCategoryType, PirateAvatar> PirateAvatarAddedToCategory;
        event Action FinishIslandSequenceStarted;
        event Action FinishIslandSequenceEnd;
        /// <summary>
        /// The bool is isOpen, whether the top menu is now open.
        /// </summary>
        event Action<bool> TopMenuOpenStateChange;
        event Action WheelInitiated;
        event Action FloatingBottleClicked;
        event Action UpdateRemaningVideosToday;
        /// <summary>
        /// The bool is wasSuccessful, and listeners must check it because failed purchases are
        /// reported here too.
        /// </summary>
        event Action<bool> InAppPurchaseComplete;
        event Action<IList<BundleItem>, bool> SpecialOfferPurchased; //Second bool indecates OneTime Or not
        event Action<IList<BundleItem>, bool> PromoPopupBundlePurchased; //Second bool indecates OneTime Or not
        event Action PopupClosedClicked;
        event Action FacebookInviteFullPopupShown;
        event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialStateEntered;
        event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialCurrentStateExited;
        event Action FacebookConnectClicked;
        event Action<PremiumItem> PremiumItemClicked;
        /// <summary>
        /// Hide and show requests for the promotional nav button come as two separate events rather
        /// than one bool.
        /// </summary>
        event Action PromotinalNavButtonHideRequest;
        event Action PromotinalNavButtonShowRequest;

        /// <summary>
        /// Top right menu visibility also uses separate Show and Hide events.
        /// </summary>
        event Action ShowTopRightMenu;
        event Action HideTopRightMenu;
        /// <summary>
        /// Its Report method is ReportShieldAtMax, without the s.
        /// </summary>
        event Action ShieldsAtMax;
        /// <summary>
        /// Its Report method is ReportSendFourthShieldFlowFinished, and the bool is wasSent.
        /// </summary>
        event Action<bool> SendForthShieldFlowFinished;
        event Action<bool> ForthShieldTabOpenStateChanged;
        /// <summary>
        /// The bool is isMenuOpened, the menu's open state when the drag ends; MenuDragBegin
        /// carries nothing.
        /// </summary>
        event Action<bool> MenuDragEnd;
        event Action MenuDragBegin;
        event Action AddMatieClicked;
        /// <summary>
        /// Passes the newly chosen WheelEconomyType; PirateKingsButtonSpinModeReset carries no
        /// type.
        /// </summary>
        event Action<WheelEconomyType> PirateKingsButtonSpinModeChanged;
        event Action PirateKingsButtonSpinModeReset;
        event Action<int> WheelSwitchAnimationCompletelyEnd; // int being the island they are switching TO
        event Action CashWheelCampaignEnded;

        event Action TutorialGiftClaimed;
        event Action<int> MultipliedSpinsWin; //Params is amount of spins

        void ReportMultipliedSpinsWin(int spinsAmount);
        void ReportDoubleHitPowerupRvWatched(bool success);
        void ReportWheelSwitchAnimationCompletelyEnd(int island);
        void ReportPirateKingsButtonSpinModeReset();
        void ReportPirateKingsButtonSpinModeChanged(WheelEconomyType economyType);
        void ReportSpecialOfferPurchased(IList<BundleItem> bundleItems, bool oneTimeOffer); 
        void ReportPromoPopupBundlePurchased(IList<BundleItem> bundleItems, bool oneTimeOffer); 
        void ReportCompletedIslandsTutorialStateEntered(CompletedIslandsTutorial.TutorialStates state);
        void ReportCompletedIslandsTutorialCurrentStateExited(
            CompletedIslandsTutorial.TutorialStates currentState);
        void ReportIncentiveChestUiTrigger();
        void ReportDuplicatePopupClosed();
        void ReportFinishIslandSequenceStarted();
        void ReportFinishIslandSequenceEnd();
        void ReportPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar);
        void ReportAbstractPopupDestoryed(Type typeOfPopup);
        void ReportNewAvatarPopupOpened();
        void ReportDuplicateAvatarPopupOpened();

        /// <summary>
        /// Pairs with MyPiratesMenuPageBeginClose, despite the lower-case m in its name.
        /// </summary>
        void ReportMyPiratesmenuPageBeginClose();
        void ReportNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarData);
        void ReportTutorialStateChanged(TutorialManager.TutorialState oldState, 
            TutorialManager.TutorialState newState);
        void ReportViewIslandSequenceStarted(string pirateAvatarId);
        void ReportSetNewEnemyRequested(string pirateAvatarId);
        void ReportAttackSequenceStarted(string avatarId);
        void ReportPlayerVisualCashAmountChanged(long newAmount);
        void ReportServerLanguageSet(SetLanguageResponse response);
        void ReportMyIslandsTutorialStart();
        void ReportMyIslandsTutorialEnd();
        void ReportCameraTransitionStart(TransitionManager.TransitionState startState,
            TransitionManager.TransitionState endState);
        void ReportCameraTransitionEnd(TransitionManager.TransitionState currentState);
        void ReportPirateAvatarIconClicked(string avatarId, bool isSelected, bool isAvailable);
        void ReportSelectedPirateAvatarIconChanged(string avatarId);
        void ReportPirateAvatarUseNowClicked(string avatarId);
        void ReportPirateAvatarsInventoryReady();
        void ReportBucketGoldLevelChanged(float level);
        void ReportCurrentPlayerAvatarBeginChange();
        void ReportTutorialGiftClaimed();
        void ReportCurrentPlayerAvatarChanged(PirateAvatar playerAvatar);
        void ReportDailyBonusCoinsCountChanged(int coinsCount);
        void ReportAvailableMiningPiratesCountChanged(int availablePiratesCount);
        void ReportAvailableShopItemsCountChanged(int availablaItemsChanged);
        void ReportNewsAmountChanged(int news);
        void ReportIslandHasDamagedIslandState(bool hasDamagedItems);
        void ReportPirateAvatarBought(BuyPirateAvatarResponse buyPirateAvatarResponse);
        void ReportTopMenuOpenStateChange(bool isOpen);
        void ReportWheelInitiated();
        void ReportFloatingBottleClicked();
        void ReportUpdateRemaningVideosToday();
        void ReportInAppPurchaseComplete(bool wasSuccessful);
        void ReportPopupClosedClicked();
        void ReportFacebookInviteFullPopupShown();
        void ReportFacebookConnectClicked();
        void ReportPromotinalNavButtonHideRequest();
        void ReportPromotinalNavButtonShowRequest();
        void ReportShowTopRightMenu();
        void ReportHideTopRightMenu();
        void ReportShieldAtMax();
        void ReportSendFourthShieldFlowFinished(bool wasSent);
        void ReportPremiumItemClicked(PremiumItem item);
        void ReportForthShieldTabOpenStateChanged(bool isOpen);
        void ReportMenuDragEnd(bool isMenuOpened);
        void ReportMenuDragBegin();
        void ReportAddMatieClicked();
        void ReportCashWheelCampaignEnded();
    }
}
