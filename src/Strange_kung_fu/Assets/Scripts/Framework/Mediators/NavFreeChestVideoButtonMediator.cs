/*
 * Drives a free-chest video button on the wheel screen, shown only when the player is low on spins
 * and a rewarded video can be played. On register it deactivates itself on web or when the server
 * disables the chest; otherwise it applies cached language text and image and waits for the
 * tutorial to end. When the tutorial state becomes Ended, it runs a first visibility check and
 * subscribes to wheel, transition, menu, top-bar, island and video events. Each of those handlers
 * either hides the button directly or reruns one shared check. That check reads the side-menu flag
 * held here, top-bar state, server spin threshold, video availability and the player's spins, and
 * clicking the button dispatches a play-video signal.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using PirateKings.GUI.MainMenu;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using strange.extensions.mediation.impl;
using PirateKings.Managers.Helpers;
using JetBrains.Annotations;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Views;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Strange IoC mediator for NavFreeChestVideoButtonView; the [Inject] properties below are filled
/// by the injector before OnRegister runs, so every method here assumes they are set.
/// </summary>
public class NavFreeChestVideoButtonMediator : Mediator
{
    [Inject]
    public CKMClient CkmClient { get; set; }
    [Inject]
    public NavFreeChestVideoButtonView View { get; set; }
    [Inject]
    public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
    [Inject]
    public IIncentiveManager IncentiveManager { get; set; }
    [Inject]
    public SideMenuOpenStartSignal SideMenuOpenStartSignal { get; set; }
    [Inject]
    public SideMenuClosedSignal SideMenuClosedSignal { get; set; }
    [Inject]
    public WheelSpinStartSignal WheelSpinStartSignal { get; set; }
    [Inject]
    public WheelSpinEndSignal WheelSpinEndSignal { get; set; }
    [UsedImplicitly, Inject]
    public ITopWoodBar TopWoodBar { get; set; }

    [Inject]
    public TransitionManager TransitionManager { get; set; }
    
    /// <summary>
    /// Set true by Initialize and by a Closed side-menu state, false by TabHidden; while false
    /// GetCanShowNavigationButton returns false, and OnTransitionEnd also treats a true value as
    /// equivalent to a visible tab.
    /// </summary>
    private bool _sideMenuTabIsBeingShown = false;

    public override void OnRegister()
    {
        // Read once at registration; a later change to this server variable does not re-enable or
        // disable an already registered button.
        bool allowChest = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        // Deactivating the GameObject and returning skips Initialize, so no event subscriptions
        // are made and none of the handlers below run for this instance.
        if (RuntimePlatformHelper.IsWeb || !allowChest)
        {
            gameObject.SetActive(false);
            return;
        }
        Initialize();
    }

    private void Initialize()
    {
        // Only tutorial-state and server-language subscriptions are made here; everything that can
        // show or hide the button is attached later, when the tutorial reaches Ended.
        SubscribeToTutorialStateChanged();
        SubscribeToServerLanguageSet();
        // Applies language data already held by LanguageManager, while the ServerLanguageSet
        // subscription above covers responses that arrive afterwards.
        SetButtonFromLanguageGet();
        _sideMenuTabIsBeingShown = true;
    }

    private void SubscribeToGameplayEvents()
    {
        WheelSpinStartSignal.AddListener(OnWheelSpinStart);
        WheelSpinEndSignal.AddListener(OnWheelSpinEnd);
    }

    private void SubscribeToButtonClickEvent()
    {
        // Removing before adding keeps exactly one handler attached if this method runs again, for
        // example if the tutorial reports Ended more than once; the other Subscribe methods on C#
        // events use the same pattern.
        View.ButtonClicked -= OnButtonClicked;
        View.ButtonClicked += OnButtonClicked;
    }

    private void SubscribeToTransitionEndEvent()
    {
        TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        TransitionManager.OnTransitionEnd += OnTransitionEnd;
    }

    private void SubscribeToTransitionStartEvent()
    {
        TransitionManager.OnTransitionStart -= OnTransitionStart;
        TransitionManager.OnTransitionStart += OnTransitionStart;
    }

    private void SubscribeToMainMenuEvents()
    {
        JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
        JellyServiceLocator.MainMenuInterface.SideMenuStateChanged += OnSideMenuStateChanged;
        SideMenuOpenStartSignal.AddListener(OnSideMenuOpened);
        SideMenuClosedSignal.AddListener(OnSideMenuClosed);
    }
    
    private void OnSideMenuStateChanged(MainMenuState state)
    {
        // Only Closed and TabHidden change the flag and recheck visibility; the other listed
        // states leave the button as it is.
        switch (state)
        {
            case MainMenuState.Closed:
                
                _sideMenuTabIsBeingShown = true;
                UpdateVisabilityAndAvilability();
                break;
                
            case MainMenuState.TabHidden:

                _sideMenuTabIsBeingShown = false;
                UpdateVisabilityAndAvilability();
                break;
            
            case MainMenuState.SideMenuOpened:
                break;
            
            case MainMenuState.MyPirateAvatarsOpened:
                break;
            
            case MainMenuState.SettingsOpened:
                break;
        }
    }

    private void SubscribeToOnVideoCloseEvent()
    {
        IncentiveManager.RewardedVideoClosed -= OnRewardedVideoClosed;
        IncentiveManager.RewardedVideoClosed += OnRewardedVideoClosed;
    }
    
    private void SubscribeToTopWoodBarViewStateChange() {
        TopWoodBar.ViewStateChanged -= OnTopWoodBarViewStateChanged;
        TopWoodBar.ViewStateChanged += OnTopWoodBarViewStateChanged;
    }

    private void SubscribeTopMenuOpenStateChange() {
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange -= OnTopMenuOpenStateChange;
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange += OnTopMenuOpenStateChange;
    }

    private void SubscribeToTutorialStateChanged()
    {
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
    }

    private void SubscribeToMyIslandTutorialStart()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandTutorialStart;
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart += OnMyIslandTutorialStart;
    }
    
    private void SubscribeToMyIslandTutorialEnd()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd -= OnMyIslandTutorialEnd;
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd += OnMyIslandTutorialEnd; 
    }
    
    private void SubscibeToMyIslandFinishEnded()
    {
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd += OnFinishIslandSequenceEnd;  
    }

    private void SubscribeToServerLanguageSet()
    {
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
    }

    private void SubscribeToOnUpdateRemaningVideosToday()
    {
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday += OnUpdateRemaningVideosToday;
    }

    private void OnTutorialStateChanged(TutorialManager.TutorialState formerState, TutorialManager.TutorialState currentState)
    {
        if (currentState == TutorialManager.TutorialState.Ended)
        {
            // Passing true makes GetCanShowNavigationButton ignore TopMenu.Instance.IsOpen on this
            // first pass, though an open top wood bar still hides the button.
            UpdateVisabilityAndAvilability(true);
            SubscribeToButtonClickEvent();
            SubscribeToGameplayEvents();
            SubscribeToTransitionEndEvent();
            SubscribeToTransitionStartEvent();
            SubscribeToMainMenuEvents();
            SubscribeToOnVideoCloseEvent();
            SubscribeToTopWoodBarViewStateChange();
            SubscribeTopMenuOpenStateChange();
            SubscribeToMyIslandTutorialStart();
            SubscribeToMyIslandTutorialEnd();
            SubscibeToMyIslandFinishEnded();
            SubscribeToOnUpdateRemaningVideosToday();
        }
    }

    private void OnMyIslandTutorialEnd()
    {
        UpdateVisabilityAndAvilability();
    }
    
    private void OnFinishIslandSequenceEnd()
    {
        UpdateVisabilityAndAvilability();
    }

    private void OnWheelSpinStart()
    {
        // Blocks clicks while the wheel spins; OnWheelSpinEnd restores interaction for every
        // outcome.
        View.SetInteractable(false);
    }

    private void OnWheelSpinEnd(WheelSegmentEconomy economy)
    {
        View.SetInteractable(true);

        // Only these three outcome types rerun the visibility check; any other outcome makes the
        // button interactable again but leaves it shown or hidden as before.
        switch (economy.EconomyType)
        {
            case WheelEconomyType.Cash:
            case WheelEconomyType.Spins:
            case WheelEconomyType.Shield:
                UpdateVisabilityAndAvilability();
                break;
        }
    }

    private void OnRewardedVideoClosed(bool gotVideoCompletedCallback)
    {
        UpdateVisabilityAndAvilability();
    }
    
    private void OnSideMenuClosed(MainMenuState state)
    {
        // A side-menu close is ignored unless the transition manager is currently on the wheel
        // state, since the button is only meant for that screen.
        if (TransitionManager.TransitioningState != TransitionManager.TransitionState.Wheel)
            return;
        
        UpdateVisabilityAndAvilability();
    }
    
    private void OnSideMenuOpened(MainMenuState state)
    {
        View.HideButton();
    }
    
    private void OnTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState, float arg3)
    {
        // Hides as soon as a transition heads anywhere but the wheel; arriving back at the wheel
        // is handled by OnTransitionEnd.
        if (endState != TransitionManager.TransitionState.Wheel)
        {
            View.HideButton();
        }
    }
    
    private void OnTransitionEnd(TransitionManager.TransitionState endState)
    {
        bool isEndStateWheel = endState == TransitionManager.TransitionState.Wheel;
        // Either source counts: if MainMenuInterface reports the tab hidden but the flag is still
        // true, a transition ending on Wheel still rechecks visibility.
        bool isTabVisibleOrSideTabIsBeingPressed = JellyServiceLocator.MainMenuInterface.IsTabVisible || _sideMenuTabIsBeingShown; 
        
        // When this condition fails the button stays in whatever state OnTransitionStart or an
        // earlier check left it.
        if (isEndStateWheel && isTabVisibleOrSideTabIsBeingPressed)
        {
            UpdateVisabilityAndAvilability();
        }
    }
    
    private void OnTopMenuOpenStateChange(bool isOpen)
    {
        UpdateVisabilityAndAvilability();
    }

    private void OnButtonClicked()
    {
        // Trigger and placement are written onto the shared injected signal instance right before
        // Dispatch, so listeners read these values from the signal during that dispatch.
        PlayVideoSignal.Trigger = IncentiveTrigger.WheelScreen;
        PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
        PlayVideoSignal.Dispatch();
    }

    private void OnMyIslandTutorialStart()
    {
        View.HideButton();
    }

    private void OnServerLanguageSet(SetLanguageResponse response)
    {
        // On a null, invalid or chest-less response the error is logged and the button keeps its
        // current text and image.
        if (response == null || !response.IsValid || response.WoodenChest == null)
        {
            Debugger.Log("Free Chest Menu Button set-language response failed", Debugger.LogLevelType.Error);
            return;
        }
        
        // Shares one path with SetButtonFromLanguageGet, so cached and freshly received chest data
        // update the view the same way.
        OnServerLanguageEvents(response.WoodenChest);
    }
    
    private void OnServerLanguageEvents(ChestClientData chestClientData)
    {
        SetDynamicText(chestClientData.NavText);
        SetDynamicImage(chestClientData.NavBackgroundImage);
    }
    
    private void OnUpdateRemaningVideosToday()
    {
        UpdateVisabilityAndAvilability();
    }

    private void SetButtonFromLanguageGet()
    {
        // A null value here means no chest data is cached yet; the view then falls back to its
        // default image and text and logs a warning instead of an error.
        var data = JellyServiceLocator.LanguageManager.WoodenChestData;
        if (data == null)
        {
            Debugger.Log("Free Chest Nav Button get-language response failed", Debugger.LogLevelType.Warn);
            View.SetDefaultButtonImage();
            View.SetButtonDefaultText();
            return;
        }
        
        OnServerLanguageEvents(data);
    }

    private void SetDynamicImage(string imageUrl)
    {
        ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
        IFileCacheManager fileCacheManager = JellyServiceLocator.FileCacheManager;
        // The image loads asynchronously through the coroutine service and file cache, so the
        // callback checks View.IsAlive before touching a view that may have been destroyed while
        // the load was running.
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

    private void OnTopWoodBarViewStateChanged(TopWoodBarViewState topbarViewState) {
        // Only leaving the Open state triggers a recheck; opening the bar does not hide the button
        // through this handler.
        if (topbarViewState != TopWoodBarViewState.Open) {
            UpdateVisabilityAndAvilability();
        }
    }

    private void UpdateVisabilityAndAvilability(bool initialUpdate = false)
    {
        // Shows or hides first, then records availability only when the button is shown; a hidden
        // result leaves WasVideoAvilableInSession unchanged.
        var shouldShow = GetCanShowNavigationButton(initialUpdate);
        SetButtonVisibillity(shouldShow);

        if (!shouldShow) {
            return;
        }

        // Marks for the incentive manager that a video was offered during this session; it is set
        // each time the button is shown.
        IncentiveManager.WasVideoAvilableInSession = true;
    }

    /// <summary>
    /// Checks run in order and the first failing one returns false. Example: threshold 5, player
    /// spins 3, a video available, cap not reached and the current state Wheel gives true; with 6
    /// spins, the economy check returns false.
    /// </summary>
    private bool GetCanShowNavigationButton(bool initialUpdate)
    {
        // While the finish-island treasure sequence plays, the button stays hidden;
        // OnFinishIslandSequenceEnd reruns this check afterwards.
        var freeSpinIncentive = FinishIslandTreasure.Instance.IsPlaying;
        if (freeSpinIncentive) {
            return false;
        }

        if (!_sideMenuTabIsBeingShown) {
            return false;
        }

        // With initialUpdate true only the wood bar state matters; with false, an open TopMenu
        // also hides the button.
        var topBarOpenAndNotInitialUpdate = (TopWoodBar.ViewState == TopWoodBarViewState.Open 
                                            || (TopMenu.Instance.IsOpen && !initialUpdate));
        if (topBarOpenAndNotInitialUpdate) {
            return false;
        }
        
        var minspinForChest = LoginResponseContainer.LoginResponse.Variables.min_spins_for_wooden_chest;
        // A negative server threshold turns the button off whatever the player's spin count is.
        if (minspinForChest < 0)
        {
            return false;
        }
        
        bool isVideoAvilable = IncentiveManager.IsVideosAvailable;
        bool isVideoCountCapNotReached = !IncentiveManager.ReachedMainscreenRVMaxCap;
        // Both conditions are needed: a video must be available and the main-screen rewarded-video
        // cap must not be reached.
        var canShowVideo = isVideoAvilable && isVideoCountCapNotReached;
        if (!canShowVideo)
        {
            return false;
        }
        
        var currentEconomy = CkmClient.LatestPlayerImage;
        // The comparison is inclusive, so a player holding exactly the threshold number of spins,
        // e.g. 5 of 5, still sees the button.
        var shouldShowButtonDueToEconomy = currentEconomy.Spins <= minspinForChest;

        if (!shouldShowButtonDueToEconomy)
        {
            return false;
        }
        
        // Uses CurrentState rather than TransitioningState, so the button is only shown once the
        // wheel is the current transition state.
        var isInWheelTransitionLevel = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel;
        return isInWheelTransitionLevel;
    }

    private void SetButtonVisibillity(bool shouldShow)
    {
        if (shouldShow)
        {
            View.ShowButton();
        }
        else
        {
            View.HideButton();
        }
    }

    /// <summary>
    /// Tears down handlers attached by Initialize and OnTutorialStateChanged; for C# events,
    /// removing a handler that was never added has no effect.
    /// </summary>
    public override void OnRemove()
    {
        UnsubscribeFromGameplayEvents();
        UnsubscribeFromButtonClickEvent();
        UnsubscribeFromTransitionEndEvent();
        UnsubscribeFromTransitionStartEvent();
        UnsubscribeFromMainMenuEvents();
        UnsubscribeFromVideoCloseEvent();
        UnsubscribeToShowHideTopBarSignal();
        UnsubscribeTopMenuOpenStateChange();
        UnsubscribeToTutorialStateChanged();
        UnsubscribeToMyIslandTutorialState();
        UnsubscribeToServerLanguageSet();
        UnsubscribeToOnUpdateRemaningVideosToday();
        // These two island events have no dedicated unsubscribe method, so they are detached
        // inline here.
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialEnd -= OnMyIslandTutorialEnd; 
        JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
    }

    private void UnsubscribeFromGameplayEvents()
    {
        WheelSpinStartSignal.RemoveListener(OnWheelSpinStart);
        WheelSpinEndSignal.RemoveListener(OnWheelSpinEnd);
    }

    private void UnsubscribeFromButtonClickEvent()
    {
        View.ButtonClicked -= OnButtonClicked;
    }

    private void UnsubscribeFromTransitionEndEvent()
    {
        // The null check guards against an unset transition manager before its events are touched.
        if (TransitionManager != null)
        {
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        }
    }
    
    private void UnsubscribeFromTransitionStartEvent()
    {
        if (TransitionManager != null)
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
        }
    }

    private void UnsubscribeFromVideoCloseEvent()
    {
        IncentiveManager.RewardedVideoClosed -= OnRewardedVideoClosed;
    }

    private void UnsubscribeToShowHideTopBarSignal() {
        TopWoodBar.ViewStateChanged -= OnTopWoodBarViewStateChanged;
    }

    private void UnsubscribeTopMenuOpenStateChange() {
        JellyServiceLocator.GameplayEventBus.TopMenuOpenStateChange -= OnTopMenuOpenStateChange;
    }

    private void UnsubscribeToTutorialStateChanged()
    {
        JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
    }

    private void UnsubscribeToMyIslandTutorialState()
    {
        JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandTutorialStart;
    }

    private void UnsubscribeToServerLanguageSet()
    {
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    }

    private void UnsubscribeToOnUpdateRemaningVideosToday()
    {
        JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= OnUpdateRemaningVideosToday;
    }

    private void UnsubscribeFromMainMenuEvents() {
        // Mirrors SubscribeToMainMenuEvents, removing the side-menu state handler and both signal
        // listeners it added.
        JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
        SideMenuOpenStartSignal.RemoveListener(OnSideMenuOpened);
        SideMenuClosedSignal.RemoveListener(OnSideMenuClosed);
    }
}
