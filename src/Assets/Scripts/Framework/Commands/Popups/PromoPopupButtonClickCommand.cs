/*
 * Handles a click on a promotional popup button. It switches on the popup type in the injected
 * click data and runs the matching action: opening a store, moving to another view by transition,
 * dispatching a signal, opening an external page or buying an item. Execute retains the command,
 * and only ClosePopup releases it, so the branches that open a store or a purchase keep the
 * command alive while their event handlers wait. Several branches also move the promo popup queue
 * on, either at once or after the store closes or a purchase is fully handled. Handlers are
 * attached with remove-then-add, and each detaches itself once the state or result it waits for
 * arrives.
 */
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using MideRel.Facebook.DataTypes.SdkCallResults;
using PirateKings;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Game.MyPirateAvatar.Controllers;
using PirateKings.InAppPurchase;
using PirateKings.Managers.Analytics;
using strange.extensions.command.impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Framework.Commands.Popups
{
    public class PromoPopupButtonClickCommand : Command
    {
        public PromoPopupButtonClickCommand()
        {
        }

        public override void Execute()
        {
            // Retain keeps the command alive after Execute returns; Release comes only through
            // ClosePopup, which not every case reaches.
            Retain();
            ProcceedPromoClick(ClickData);
        }

        private void ProcceedPromoClick(PromoPopupClickData data)
        {
            // Profile and OpenMyPirates share one branch; every case followed by ClosePopup
            // releases the command right after starting its action.
            switch (data.PopupType)
            {
                case PromotionalPopupType.SpinStore:
                    OpenSpinStore();
                    break;
                case PromotionalPopupType.CashStore:
                    OpenCashStore();
                    break;
                case PromotionalPopupType.Invite:
                    OpenInvite();
                    break;
                case PromotionalPopupType.Daily:
                    OpenDaily();
                    // Daily and Island show queued popups right after starting the transition
                    // coroutine, without waiting for the transition to finish.
                    ShowQueuedPopups();
                    break;
                case PromotionalPopupType.Island:
                    OpenIsland();
                    ShowQueuedPopups();
                    break;
                case PromotionalPopupType.IslandShop:
                    OpenIslandShop();
                    break;
                case PromotionalPopupType.Profile:
                case PromotionalPopupType.OpenMyPirates:
                    OpenMyPiratesOrProfile();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.Settings:
                    OpenSettings();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.AppStore:
                    OpenAppStore();
                    break;
                case PromotionalPopupType.Redirect:
                    OpenRedirect();
                    // The redirect page is opened and the promo queue moves on, but the command is
                    // not released in this branch.
                    TriggerPromoPopupsQueue();
                    break;
                case PromotionalPopupType.InAppPurchase:
                    OpenInAppPurchase();
                    break;
                case PromotionalPopupType.Like:
                    OpenLike();
                    break;
                case PromotionalPopupType.FacebookConnect:
                    OpenFacebookConnect();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.ClosePopup:
                    // Triggers the next queued promo popup first, then releases the command.
                    TriggerPromoPopupsQueue();
                    ClosePopup();
                    break;
                case PromotionalPopupType.OpenMap:
                    OpenMap();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.FacebookFriendsPermission:
                    AskForFriendsPermission();
                    break;
                case PromotionalPopupType.Share:
                    ShareGame();
                    ClosePopup();
                    break;
                case PromotionalPopupType.RewardedVideo:
                    PlayRewardedVideo();
                    ClosePopup();
                    break;
                case PromotionalPopupType.Powerups:
                    OpenPowerupStore();
                    ClosePopup();
                    break;
                case PromotionalPopupType.Gifts:
                    OpenGifts();
                    ClosePopup();
                    break;
                case PromotionalPopupType.MyMaties:
                    OpenMyMaties();
                    ClosePopup();
                    break;
                case PromotionalPopupType.InviteMaties:
                    OpenInviteMaties();
                    ClosePopup();
                    break;
                case PromotionalPopupType.RebuildIsland:
                    RebuildIsland();
                    ClosePopup();
                    break;
                case PromotionalPopupType.SpecialBundleSale:
                    PurchaseSpecialOffer(data.PremiumItemId, data.BundleItems, data.IsOneTimeOffer);
                    ClosePopup();
                    break;
                case PromotionalPopupType.Offerwall:
                    // The offer wall is shown straight through the service locator, with
                    // "PromoPopup" as its source string.
                    JellyServiceLocator.IncentiveManager.ShowOfferWall("PromoPopup");
                    ClosePopup();
                    break;
                case PromotionalPopupType.Tournament:
                    TryToOpenTournamentLeaderboard();
                    ClosePopup();
                    break;
                // Any type without its own case only releases the command and clears the news
                // flag.
                default:
                    ClosePopup();
                    MarkNewsWerentRead();
                    break;
            }
        }

        private void RebuildIsland()
        {
            // Rebuild runs in the transition's completion callback, so the island is rebuilt only
            // once the island view has been reached.
            var transitionComplete = new System.Action(() =>
            {
                IslandManager.Instance.PlayerIsland.Rebuild();
            });
            JellyServiceLocator.CoroutineService.StartCoroutine(
                TransitionManager.Instance.TransitionTo(
                    TransitionManager.TransitionState.MyIslandView,
                    TransitionManager.TransitionTrigger.None,
                    transitionComplete));
        }

        private void TryToOpenTournamentLeaderboard()
        {
            var signal = JellyServiceLocator.GameplayContext.GetInstance<OpenTournamentLeaderboardFromCrmPopupSignal>();
            // If the context returns null, the click does nothing beyond the release that follows
            // in the switch.
            if (signal == null)
            {
                return;
            }

            signal.Dispatch();
        }

        private void PurchaseSpecialOffer(string packageId, List<BundleItem> bundleItems, bool isOneTimeOffer)
        {
            // The fields are set on the signal before Dispatch because the signal itself carries
            // the package id, bundle items and one-time flag to its listeners.
            PurchasePopupBundleSignal.PremiumPackageId = packageId;
            PurchasePopupBundleSignal.BundleItems = bundleItems;
            PurchasePopupBundleSignal.IsOneTimeOffer = isOneTimeOffer;
            PurchasePopupBundleSignal.Dispatch();
        }

        private void AskForFriendsPermission()
        {
            var permissionResultCallback = new System.Action<bool, FacebookSdkCallFailReason>(
                (success, callResult) =>
                {
                    // Only success is handled; a denied or failed request changes nothing here.
                    if (success)
                    {
                        string promotionId = ClickData.PromotionId;
                        // Seconds the popup was on screen: shown at 12.5 and granted at 20.0 gives
                        // 7.5.
                        float timeTillClosed = Time.time - ClickData.ShownAtTime;
                        AnalyticsManager.LogPromoPopupClosed(promotionId, PromotionalPopupType.FacebookFriendsPermission, PromoPopupTriggerType.Intro,
                            PromoPopupActionTakenType.FriendPermissionsGranted, timeTillClosed, ClickData.ExtraData, ClickData.PopupGroupType);
                        SaveManager.IsConnectedToFacebook = true;
                        // After the connected flag is set, the scene at build index 1 is loaded.
                        Application.LoadLevel(1);
                    }
                });
            JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission(permissionResultCallback);
        }

        private void MarkNewsWerentRead()
        {
            // Clears the AreNewsQueued flag on LoginResponseContainer; the navigation branches and
            // the default case call this.
            LoginResponseContainer.AreNewsQueued = false;
        }

        private void ShowQueuedPopups()
        {
            GUIManager.Instance.ShowQueuedPopups();
        }

        private void OpenSpinStore()
        {
            // Removing before adding keeps one subscription even if this path runs again. Both the
            // top bar closing and the purchase completing are watched, and whichever comes first
            // decides how the promo queue resumes.
            TopWoodBar.ViewStateChanged -= OnToopWoodBarStateChanged;
            TopWoodBar.ViewStateChanged += OnToopWoodBarStateChanged;
            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseCompleteInTopBar;
            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete += OnInAppPurchaseCompleteInTopBar;

            CoroutineService.StartCoroutine(
                GUIManager.Instance.ShowPremiumStore(
                    InAppType.Spins,
                    AnalyticsManager.ExtraData.GUI,
                    PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(),
                    ClickData.PromotionId));
        }

        private void OpenCashStore()
        {
            // Same subscriptions as OpenSpinStore; only the store type shown differs.
            TopWoodBar.ViewStateChanged -= OnToopWoodBarStateChanged;
            TopWoodBar.ViewStateChanged += OnToopWoodBarStateChanged;
            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseCompleteInTopBar;
            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete += OnInAppPurchaseCompleteInTopBar;

            CoroutineService.StartCoroutine(
                GUIManager.Instance.ShowPremiumStore(
                    InAppType.Cash,
                    AnalyticsManager.ExtraData.GUI,
                    PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(),
                    ClickData.PromotionId));
        }

        /// <summary>
        /// A finished purchase, successful or not, moves the watch from the top bar to
        /// PurchaseCompletelyHandled, so the promo queue resumes only after the purchase result has
        /// been fully handled.
        /// </summary>
        private void OnInAppPurchaseCompleteInTopBar(bool success)
        {
            TopWoodBar.ViewStateChanged -= OnToopWoodBarStateChanged;
            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseCompleteInTopBar;
            GUIManager.Instance.PurchaseCompletelyHandled -= OnPurchaseCompletelyHandled;
            GUIManager.Instance.PurchaseCompletelyHandled += OnPurchaseCompletelyHandled;
        }

        private void OnToopWoodBarStateChanged(TopWoodBarViewState state)
        {
            // Only the Closed state counts; other states leave the subscription in place.
            if (state != TopWoodBarViewState.Closed)
            {
                return;
            }

            JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseCompleteInTopBar;
            TopWoodBar.ViewStateChanged -= OnToopWoodBarStateChanged;
            // Closing the top bar before any purchase completes resumes the promo queue at once.
            PromoService.TriggerPopupsQueue();
        }

        private void OpenInvite()
        {
            CoroutineService.StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.PromotionalPopup, true, PopupTrigger.PromoPopup));
        }

        private void OpenDaily()
        {
            CoroutineService.StartCoroutine(
                TransitionManager.Instance
                    .TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.None));
        }

        private void OpenIsland()
        {
            CoroutineService.StartCoroutine(
                TransitionManager.Instance
                    .TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
        }

        private void OpenIslandShop()
        {
            // When DidFinishMaxIsland is set, only the island view is opened; otherwise the island
            // shop slides open as the transition's completion callback.
            if (IslandManager.Instance.DidFinishMaxIsland)
            {
                CoroutineService.StartCoroutine(
                    TransitionManager.Instance
                        .TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
            }
            else
            {
                CoroutineService.StartCoroutine(
                    TransitionManager.Instance
                        .TransitionTo(
                            TransitionManager.TransitionState.MyIslandView,
                            TransitionManager.TransitionTrigger.None,
                            JellyServiceLocator.IslandShop.SlideOpen));
            }
        }

        private void OpenMyPiratesOrProfile()
        {
            CoroutineService.StartCoroutine(OpenEditProfileMenuPage());
        }

        private IEnumerator OpenEditProfileMenuPage()
        {
            // Waits one DragSlideTime before switching pages, the same delay the settings path
            // uses.
            yield return new WaitForSeconds(JellyServiceLocator.MainMenuInterface.DragSlideTime);
            JellyServiceLocator.MainMenuInterface.SwitchToEditProfile();
        }

        private void OpenSettings()
        {
            CoroutineService.StartCoroutine(OpenSettingsMenuPate());
        }

        private IEnumerator OpenSettingsMenuPate()
        {
            yield return new WaitForSeconds(JellyServiceLocator.MainMenuInterface.DragSlideTime);
            JellyServiceLocator.MainMenuInterface.SwitchToSettings();
        }

        private void OpenAppStore()
        {
            ExternalLinkManager.OpenAppInStore();
        }

        private void OpenRedirect()
        {
            // ExtraData carries the page to open for a redirect promo.
            ExternalLinkManager.OpenPage(ClickData.ExtraData);
        }

        private void OpenInAppPurchase()
        {
            // Buys the item id and type from the click data, tagged with the promotion id; the
            // result arrives in InAppPurchaseCallback.
            ShopManager.Instance.BuyItem(
                item: ClickData.PremiumItemId,
                type: ClickData.PremiumItemType,
                purchaseTrigger: PurchaseTriggerType.PromoPopup,
                purchaseTriggerData: ClickData.PromotionId,
                callback: InAppPurchaseCallback);
        }

        private void OpenLike()
        {
            ExternalLinkManager.OpenFanPage();
        }

        private void OpenFacebookConnect()
        {
            GUIManager.Instance.ConnectToFacebook(false, AnalyticsManager.ExtraData.PopupClosed);
        }

        private void TriggerPromoPopupsQueue()
        {
            PromoService.TriggerPopupsQueue();
        }

        private void ClosePopup()
        {
            Release();
        }

        private void OpenMap()
        {
            CoroutineService.StartCoroutine(GUIManager.Instance.IslandMapPopup.Show(false, -1));
        }

        private void InAppPurchaseCallback(InAppPurchaseResponse response)
        {
            // True when the click data has an Apple or a Google IAP item id restriction; one
            // non-empty value is enough.
            bool hasPreviousPromotionalPopupAppleIapItemIdsOrGoogleIapItemIds = !string.IsNullOrEmpty(ClickData.AppleIapItemIdsRestriction) ||
                                                                                !string.IsNullOrEmpty(ClickData.GoogleIapItemIdsRestriction);

            // A valid slot spins purchase is shown on the slot machine after a transition; any
            // other response, including an invalid one, is handled in place.
            if (response.PurchaseType == InAppType.SlotSpins && response.IsValid)
            {
                NavigateToDailyBonusAndOpenPurchaseResponse(response);
                if (hasPreviousPromotionalPopupAppleIapItemIdsOrGoogleIapItemIds)
                {
                    // The promotional icon is hidden only when the popup came with an IAP
                    // restriction.
                    GUIManager.Instance.HidePromotionalIcon();
                }
            }
            else
            {
                // Remove-then-add keeps a single handler, which resumes the promo queue once
                // handling finishes; the slot spins path above does not resume the queue here.
                GUIManager.Instance.PurchaseCompletelyHandled -= OnPurchaseCompletelyHandled;
                GUIManager.Instance.PurchaseCompletelyHandled += OnPurchaseCompletelyHandled;
                GUIManager.Instance.OnPurchaseResponse(response);
            }
        }

        private void OnPurchaseCompletelyHandled(bool success)
        {
            // Detaches itself first, so the queue resumes once for each subscription.
            GUIManager.Instance.PurchaseCompletelyHandled -= OnPurchaseCompletelyHandled;
            TriggerPromoPopupsQueue();
        }

        private void NavigateToDailyBonusAndOpenPurchaseResponse(InAppPurchaseResponse response)
        {
            // The purchase response is handled only after the slot machine transition completes.
            var switchedToSlotMachineAction = new System.Action(() => GUIManager.Instance.OnPurchaseResponse(response));
            GameManager.Instance.StartCoroutineHelper(
                TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine,
                    TransitionManager.TransitionTrigger.None,
                    switchedToSlotMachineAction));
        }

        private void ShareGame()
        {
            // The event type is set on the signal before Dispatch, so listeners get this entry
            // point.
            ShareGameSignal.ShareGameEvent = ShareGameEvent.PromoPopupClick;
            ShareGameSignal.Dispatch();
        }

        private void PlayRewardedVideo()
        {
            // Trigger and placement are set on the signal before Dispatch.
            PlayVideoSignal.Trigger = IncentiveTrigger.PromoPopup;
            PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
            PlayVideoSignal.Dispatch();
        }

        private void OpenPowerupStore()
        {
            // Only the store-open analytics event is logged in this branch.
            AnalyticsManager.LogPowerUpStoreOpen(PowerUpStoreOpenTrigger.PromoPopup);
        }

        private void OpenGifts()
        {
            OpenGiftingViewSignal.Dispatch("PromoPopup");
        }

        private void OpenMyMaties()
        {
            OpenFriendsConnectSignal.Dispatch("PromoPopup");
        }

        private void OpenInviteMaties()
        {
            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(InviteMatiesSource.PromoPopup);
        }

        /// <summary>
        /// Top bar whose ViewStateChanged event tells the store branches when the bar closes.
        /// </summary>
        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        /// <summary>
        /// Service whose TriggerPopupsQueue moves on to the next promo popup.
        /// </summary>
        [Inject]
        public IPromoService PromoService { get; set; }

        [Inject]
        public IMyPirateAvatarController PirateAvatarController { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        /// <summary>
        /// Click data whose PopupType selects the branch and whose other fields feed purchases,
        /// analytics and redirects.
        /// </summary>
        [Inject]
        public PromoPopupClickData ClickData { get; set; }

        [Inject]
        public ShareGameSignal ShareGameSignal { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public OpenGiftingViewSignal OpenGiftingViewSignal { get; set; }

        [Inject]
        public PurchasePromoPopupBundleSignal PurchasePopupBundleSignal { get; set; }

        [Inject]
        public OpenFriendsConnectSignal OpenFriendsConnectSignal { get; set; }

        [Inject]
        public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
    }
}
