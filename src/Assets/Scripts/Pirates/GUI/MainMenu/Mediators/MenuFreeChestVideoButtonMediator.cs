/*
 * Drives a main-menu button that plays a rewarded video for a free wooden chest, as a StrangeIoC
 * mediator bound to its injected view. On register it hides the button on web or when the login
 * variable turns the wooden chest off. Otherwise it subscribes to the view's click, the side-menu
 * state, server language updates and incentive events, then applies cached language text and image
 * and sets visibility. A click either dispatches the play-video signal or logs the refusal and
 * defers a "no free chest video" popup until the side menu or screen transition has closed.
 * OnRemove detaches these handlers and clears any pending popup.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using PirateKings.GUI;
using PirateKings.GUI.MainMenu;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Helpers;
using PirateKings.Framework.DataTypes;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Framework.Services;
using UnityEngine;

public class MenuFreeChestVideoButtonMediator : strange.extensions.mediation.impl.Mediator
{
    #region Fields

    /// <summary>
    /// True while a no-video popup waits for the side menu to report Closed; OnSideMenuStateChanged
    /// shows the popup once and resets it, and OnRemove clears it so nothing fires after teardown.
    /// </summary>
    private bool _isSubscribedToMenuClose;

    #endregion

    #region Init

    public MenuFreeChestVideoButtonMediator()
    {
    }

    public override void OnRegister()
    {
        // Web builds return before any subscription, so the removals in OnRemove only drop
        // handlers that were never added, which C# events treat as a no-op.
        if(RuntimePlatformHelper.IsWeb)
        {
            View.SetButtonActiveState(false);
            return;
        }

        // A false login variable hides the button and leaves the mediator with no subscriptions,
        // so the button stays hidden for this registration.
        bool isWoodenChestEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        if (isWoodenChestEnabled)
        {
            Initialize();
        }
        else
        {
            View.SetButtonActiveState(false);
        }
    }

    /// <summary>
    /// Handlers are attached before the cached language data and the current incentive state are
    /// applied. The last call sets both the notification icon and the button's visibility.
    /// </summary>
    private void Initialize()
    {
        SubscribeToButtonClickEvent();
        SubscribeToMenu();
        SubscribeToServerLanguageSet();
        SubscribeToIncentiveEvents();

        SetButtonFromLanguageGet();

        OnUpdateRemaningVideosToday();
    }

    /// <summary>
    /// Only Closed is acted on; other menu states leave the pending flag untouched.
    /// </summary>
    private void OnSideMenuStateChanged(PirateKings.GUI.MainMenu.MainMenuState state)
    {
        switch (state)
        {
            case MainMenuState.Closed:
            {
                if (_isSubscribedToMenuClose)
                {
                    PopupManager.ShowPopup(PopupNamesType.NoFreeChestVideo);
                    _isSubscribedToMenuClose = false;
                }
                break;
            }
        }
    }

    private void OnUpdateRemaningVideosToday()
    {
        SetNotification();

        // The button shows only when videos are available and the main-screen cap is not reached.
        // For example, available true with cap reached true hides it.
        bool isVideosAvailable = IncentiveManager.IsVideosAvailable;
        bool reachedMaxCap = IncentiveManager.ReachedMainscreenRVMaxCap;
        if (!isVideosAvailable || reachedMaxCap)
        {
            View.SetButtonActiveState(false);
        }
        else
        {
            View.SetButtonActiveState(true);
        }
    }

    private void OnServerLanguageSet(SetLanguageResponse response)
    {
        // A null, invalid or chest-less response resets the button to its default image and text
        // instead of keeping earlier server content.
        if (response == null || response.IsValid == false || response.WoodenChest == null)
        {
            Debugger.Log("Free Chest Menu Button set-language response failed", Debugger.LogLevelType.Warn);
            View.SetDefaultButtonImage();
            View.SetButtonDefaultText();
            return;
        }

        OnServeLangugeEvents(response.WoodenChest);
    }
    private void SetButtonFromLanguageGet()
    {
        // Used once at init. When no data is cached yet, the view keeps its current look until a
        // ServerLanguageSet event supplies content.
        var woodenChestData = MideRel.JellyServiceLocator.LanguageManager.WoodenChestData;
        if (woodenChestData == null)
        {
            Debugger.Log("Free Chest Menu Button get-language response failed", Debugger.LogLevelType.Warn);
            return;
        }

        OnServeLangugeEvents(woodenChestData);
    }

    /// <summary>
    /// Shared by the get path at init and the set path from the event bus, so both apply text and
    /// image the same way.
    /// </summary>
    private void OnServeLangugeEvents(PirateKings.Assets.Scripts.Web_Service.ServerObjects.ChestClientData chestClientData)
    {
        SetDynamicText(chestClientData.MenuText);
        SetDynamicImage(chestClientData.MenuBackgroundImage);
    }

    #endregion

    #region Actions

    private void OnPlayButtonClick()
    {
        bool isVideosAvailable = IncentiveManager.IsVideosAvailable;
        bool isUnderMaxCap = !IncentiveManager.ReachedMainscreenRVMaxCap;

        // Rechecked at click time because availability or the cap may have changed since the
        // button was last refreshed.
        if (isVideosAvailable && isUnderMaxCap)
        {
            PlayVideoSignal.Trigger = IncentiveTrigger.Menu;
            PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
            PlayVideoSignal.Dispatch();
        }
        else
        {
            TraceLogNoVideoAvilable(isVideosAvailable, isUnderMaxCap);
            ShowNoVideoPopupWhenReady();
        }
    }

    private void TraceLogNoVideoAvilable(bool isVideoAvilable, bool isUnderMaxCap)
    {
        string message = string.Format("Video didn't play, video available: {0}, under max cap: {1}", isVideoAvilable, isUnderMaxCap);
        MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
    }

    private void ShowNoVideoPopupWhenReady()
    {
        // With the transition already closed, the popup waits for the next side-menu Closed event.
        // During a transition it waits for OnTransitionEnd instead.
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Closed)
        {
            _isSubscribedToMenuClose = true;
        }
        else
        {
            SubscribeToTransitionEndEvent();
        }
    }
    #endregion

    #region Methods

    private void SubscribeToButtonClickEvent()
    {
        // Removing before adding keeps exactly one subscription if Initialize runs again on the
        // same instance; the other Subscribe methods follow the same pattern.
        View.ButtonClicked -= OnPlayButtonClick;
        View.ButtonClicked += OnPlayButtonClick;
    }

    private void SubscribeToMenu()
    {
        MainMenuController.SideMenuStateChanged -= OnSideMenuStateChanged;
        MainMenuController.SideMenuStateChanged += OnSideMenuStateChanged;
    }

    private void SubscribeToServerLanguageSet()
    {
        MideRel.JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
        MideRel.JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
    }

    private void SubscribeToTransitionEndEvent()
    {
        JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionEnd += ShowNoFreeVideoPopup;
    }

    private void SubscribeToIncentiveEvents()
    {
        IncentiveManager.IsVideosAvailableChanged -= OnIsVideosAvailableChanged;
        IncentiveManager.IsVideosAvailableChanged += OnIsVideosAvailableChanged;

        MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
        MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday += OnUpdateRemaningVideosToday;
    }

    /// <summary>
    /// The passed flag is ignored; the refresh reads IncentiveManager directly so visibility and
    /// the icon share one source.
    /// </summary>
    private void OnIsVideosAvailableChanged(bool isAvailable)
    {
        OnUpdateRemaningVideosToday();
    }

    /// <summary>
    /// Transition ends in any state other than Closed are ignored. On Closed it shows the popup and
    /// unsubscribes itself, so each deferral shows at most one popup.
    /// </summary>
    private void ShowNoFreeVideoPopup(TransitionManager.TransitionState state)
    {
        if (state != TransitionManager.TransitionState.Closed)
        {
            return;
        }

        PopupManager.ShowPopup(PopupNamesType.NoFreeChestVideo);
        JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionEnd -= ShowNoFreeVideoPopup;
    }

    private void SetNotification()
    {
        bool isVideosAvailable = IncentiveManager.IsVideosAvailable;
        bool isUnderMaxCap = !IncentiveManager.ReachedMainscreenRVMaxCap;
        // Same condition as the button's visibility, so the icon and the button agree after each
        // refresh.
        bool shouldShowNotification = isVideosAvailable && isUnderMaxCap;

        if (shouldShowNotification)
        {
            View.ShowNotificationIcon();
        }
        else
        {
            View.HideNotificationIcon();
        }
    }

    private void SetDynamicImage(string imageUrl)
    {
        ICoroutineService coroutineService = MideRel.JellyServiceLocator.CoroutineService;
        IFileCacheManager fileCacheManager = MideRel.JellyServiceLocator.FileCacheManager;

        // The image loads asynchronously through the coroutine service and file cache. The
        // callback checks that the view still exists, because it may be destroyed before loading
        // finishes.
        DynamicImage.SetDynamicImage(imageUrl, coroutineService, fileCacheManager, (sprite) =>
        {
            if (View.IsAlive())
            {
                View.SetButtonImage(sprite);
            }
        });
    }
    private void SetDynamicText(string dynamicText)
    {
        View.SetButtonText(dynamicText);
    }
    #endregion

    #region Remove

    public override void OnRemove()
    {
        UnsubscribeToButtonClickEvent();
        UnsubscribeToMenu();
        UnsubscribeToMenuClose();
        UnsubscribeToServerLanguageSet();
        UnsubscribeFromIncentiveEvents();

        // The singleton may already be gone during teardown, so the removal is skipped rather than
        // dereferencing null.
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance != null)
        {
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionEnd -= ShowNoFreeVideoPopup;
        }
    }

    private void UnsubscribeToButtonClickEvent()
    {
        View.ButtonClicked -= OnPlayButtonClick;
    }

    private void UnsubscribeToMenuClose()
    {
        // Clearing the flag stops a later side-menu Closed event from showing the popup for a
        // removed mediator.
        _isSubscribedToMenuClose = false;
    }

    private void UnsubscribeToMenu()
    {
        MainMenuController.SideMenuStateChanged -= OnSideMenuStateChanged;
    }

    private void UnsubscribeToServerLanguageSet()
    {
        MideRel.JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    }

    private void UnsubscribeFromIncentiveEvents()
    {
        IncentiveManager.IsVideosAvailableChanged -= OnIsVideosAvailableChanged;
        MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
    }
    #endregion

    #region Injections

    /// <summary>
    /// StrangeIoC fills these properties before OnRegister runs, which relies on View and the
    /// managers being set.
    /// </summary>
    [Inject]
    public MenuFreeChestVideoButtonView View { get; set; }

    [Inject]
    public PirateKings.Framework.Signals.IncentiveReward.PlayIncentiveVideoSignal PlayVideoSignal { get; set; }

    [Inject]
    public IPopupManager PopupManager { get; set; }
    [Inject]
    public PirateKings.Managers.IncentiveManager.IIncentiveManager IncentiveManager { get; set; }

    [Inject]
    public IMainMenuInteractionInterface MainMenuController { get; set; }
    #endregion

}
