/*
 * Runs a forward-only tutorial that has the player open the island map, open the pirate shop, buy
 * a pirate and claim gold. TryStartingIslandsTutorial either skips the tutorial, raising
 * FinishedTutorial, or moves it to TutorialStart. Handlers hooked to map, shop and gold-collector
 * events each check the current state and call ChangeState. ChangeState runs the exit logic of the
 * current state (clearing modal input, unhooking events, stopping the hand hint) and then the
 * entry logic of the next one. The hand hint repeats through InvokeRepeating, and the shared
 * _currentHandAnimation field selects which animation it plays.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings.Input;
using UnityEngine;

public class CompletedIslandsTutorial : JellySingleton<CompletedIslandsTutorial, CompletedIslandsTutorial> {
    #region Delegates And Events
    /// <summary>
    /// Raised in two cases: when the tutorial is skipped at start, and when the PirateBought state
    /// is exited on the way to FinishedTutorial.
    /// </summary>
    public event Action FinishedTutorial;
    #endregion
    #region Consts
    /// <summary>
    /// Must match the PlayHandAnimation method name, because InvokeRepeating and CancelInvoke find
    /// the method by this string.
    /// </summary>
    private const string HAND_ANIMATION_FUNC_NAME = "PlayHandAnimation";
    private const string NO_CLAIM_MAP_BUTTON = "OnMapNavPressNoClaim";

    /// <summary>
    /// The declaration order is the progression order, since ChangeState compares these values
    /// numerically.
    /// </summary>
    public enum TutorialStates {
        None,
        TutorialStart,
        MapOpened,
        UpgradePopupOpened,
        PirateBought,
        FinishedTutorial
    }
    #endregion
    #region Member Fields
    /// <summary>
    /// Starts as None (value 0), so any later state is accepted by the first ChangeState call.
    /// </summary>
    private TutorialStates CurrentState;

    /// <summary>
    /// Seconds before the first hand hint plays. HandRepeatTime is the interval between later
    /// hints.
    /// </summary>
    public float HandDelayTime;
    public float HandRepeatTime = 3.0f;
    /// <summary>
    /// Used both as the map snap duration and as the coroutine wait, so the shop hook is only added
    /// after the snap finishes.
    /// </summary>
    public float IslandTweenTime = 3.0f;
    public Easing.EaseType IslandTweenEase = Easing.EaseType.EaseInOutQuad;
    #endregion
    #region Private Fields
    private TutorialAssets.HandAnimations _currentHandAnimation;
    private Vector3 _originalNavButtonPos;
    private float _mapOpenTime;
    private string _originalNavButtonFunction;
    private InputLockObject _inputLock;
    #endregion
    #region Public Methods
    /// <summary>
    /// Returns false without raising FinishedTutorial if another tutorial is running.
    /// </summary>
    public bool TryStartingIslandsTutorial() {
        if (TutorialManager.Instance.InTutorial) {
            return false;
        }
        // A disabled or locked cash collector, or a player who already owns pirates, counts as
        // done: the event fires and no state is entered.
        if (!IslandCashCollector.Instance.IsEnabled || IslandCashCollector.Instance.IsLocked || Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetTotalPirateAmount() > 0) {
            if (FinishedTutorial != null) {
                FinishedTutorial();
            }
            return false;
        }
        ChangeState(TutorialStates.TutorialStart);
        return true;
    }

    /// <summary>
    /// Ignored unless the tutorial is in TutorialStart, so a repeated map-open event does not
    /// advance it twice.
    /// </summary>
    private void MapOpened() {
        if (CurrentState != TutorialStates.TutorialStart) {
            return;
        }

        // Releases the lock stored in _inputLock by DoMapNavigationButtonTutorialMode.
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        ChangeState(TutorialStates.MapOpened);
    }

    private void UpgradePopupOpened() {
        if (CurrentState != TutorialStates.MapOpened) {
            return;
        }

        ChangeState(TutorialStates.UpgradePopupOpened);
    }

    private void BoughtPirate() {
        if (CurrentState != TutorialStates.UpgradePopupOpened) {
            return;
        }

        ChangeState(TutorialStates.PirateBought);
    }

    /// <summary>
    /// The claimed amount is ignored. Any successful claim while in PirateBought ends the tutorial.
    /// </summary>
    private void ClaimedGold(long amount) {
        if (CurrentState != TutorialStates.PirateBought) {
            return;
        }

        ChangeState(TutorialStates.FinishedTutorial);
    }

    /// <summary>
    /// Only moves forward. For example, when in MapOpened (2), a request for TutorialStart (1) or
    /// MapOpened (2) returns early, so duplicate or late events do nothing.
    /// </summary>
    public void ChangeState(TutorialStates newState) {
        if (CurrentState >= newState) {
            return;
        }
        HandleBackButtonBehavior(CurrentState, newState);

        // Exit must run before CurrentState is reassigned, because ExitCurrentState switches on
        // the old state.
        ExitCurrentState();

        CurrentState = newState;
        EnterState(newState);
    }
    #endregion
    /// <summary>
    /// Keeps the Android back button disabled in every intermediate state and re-enables it only on
    /// entering FinishedTutorial.
    /// </summary>
    private void HandleBackButtonBehavior(TutorialStates oldState, TutorialStates newState) {
        if (newState == TutorialStates.FinishedTutorial) {
            JellyServiceLocator.AndroidInput.Enable();
        } else {
            JellyServiceLocator.AndroidInput.Disable();
        }
    }

    #region Private Methods
    private void DoMapNavigationButtonTutorialMode() {
        NavigationButton navButton = GUIManager.Instance.MapNavButton;

        // Restricts input to the GUI, then makes the map navigation button the only modal object.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, name, "map island tutorial"));

        JellyServiceLocator.InputManager.SetModal(new GameObject[] { navButton.gameObject });

        _currentHandAnimation = TutorialAssets.HandAnimations.ClickToOpenMap;

        _originalNavButtonPos = GUIManager.Instance.MapNavPosition.position;
        _originalNavButtonFunction = navButton.Function;

        GameObject mapBackGround = DarkBackgrounds.Instance.GetBackgroundObjByType(DarkBackgrounds.BackgroundType.MapBackground);
        float backGroundZ = mapBackGround.transform.position.z;

        // Places the nav button one unit below the dark map background's z so the two are layered
        // apart.
        GUIManager.Instance.MapNavPosition.SetPositionZ(backGroundZ - 1f);

        // Redirects the button to the handler named by NO_CLAIM_MAP_BUTTON.
        navButton.Function = NO_CLAIM_MAP_BUTTON;

        DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.MapBackground, 1);

        // Hides the map's close ribbon so the map stays open. The ribbon is re-shown when
        // PirateBought is exited.
        GUIManager.Instance.IslandMapPopup.IslandMap.CloseButtonRibbon.gameObject.SetActive(false);
        GUIManager.Instance.IslandMapPopup.IslandMap.OnMapOpened += MapOpened;

        StartHandAnimation();
    }

    private void StartPirateAvatarCharacterTutorialMode() {
        JellyServiceLocator.GameplayEventBus.ReportMyIslandsTutorialStart();
    }

    private void EnterState(TutorialStates newState) {
        // The entry is reported to the event bus before the state-specific setup runs.
        JellyServiceLocator.GameplayEventBus.ReportCompletedIslandsTutorialStateEntered(newState);

        switch (newState) {
            case TutorialStates.TutorialStart:
                StartPirateAvatarCharacterTutorialMode();
                break;
            case TutorialStates.MapOpened:
                StartCoroutine(SetupMap());
                break;
            case TutorialStates.UpgradePopupOpened:
                // Only the first shop button stays interactive while the player is prompted to
                // buy.
                JellyServiceLocator.InputManager.SetModal(new GameObject[] { GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.Buttons[0].gameObject });
                _currentHandAnimation = TutorialAssets.HandAnimations.ClickToBuyPirate;
                StartHandAnimation();
                GUIManager.Instance.IslandMapPopup.IslandMap.DontShowPirateBar = true;
                // Any hide of the shop during this state advances the tutorial to PirateBought.
                GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnHide += BoughtPirate;
                break;
            case TutorialStates.PirateBought:
                // PlayHandAnimation skips ClickToClaim, so in this state the repeating invoke runs
                // but shows no hand.
                _currentHandAnimation = TutorialAssets.HandAnimations.ClickToClaim;
                StartHandAnimation();
                IslandCashCollector.Instance.ClaimGoldSuccess += ClaimedGold;
                break;

            case TutorialStates.FinishedTutorial:
                JellyServiceLocator.GameplayEventBus.ReportMyIslandsTutorialEnd();
                break;

            default:
                Debugger.Log("No valid new state sent: " + newState, Debugger.LogLevelType.Error);
                break;
        }
    }

    /// <summary>
    /// Runs as a coroutine because it must wait for the map to finish snapping to island 1 before
    /// accepting the shop-open step.
    /// </summary>
    private IEnumerator SetupMap() {
        JellyServiceLocator.InputManager.SetRecursiveModal(new GameObject[] { GUIManager.Instance.IslandMapPopup.IslandMap.PirateBar.gameObject });

        _currentHandAnimation = TutorialAssets.HandAnimations.ClickToOpenPirateShop;

        TopRightMenu.Instance.SetBuyButtonActive(false);

        GoldBucket.Instance.enabled = false;

        // Fixes the gold pile at height 1 while GoldBucket is disabled. GoldBucket is re-enabled
        // when UpgradePopupOpened is exited.
        GoldBucket.Instance.SetGoldPileHeight(1);

        GUIManager.Instance.IslandMapPopup.IslandMap.SnapToIsland(1, IslandTweenTime, IslandTweenEase);

        yield return new WaitForSeconds(IslandTweenTime);

        GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.ShowTutorialPrices = true;

        StartHandAnimation();
        // Hooked only after the wait, so opening the shop during the snap does not advance the
        // state.
        GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnShow += UpgradePopupOpened;

        JellyServiceLocator.InputManager.SetRecursiveModal(new GameObject[] { GUIManager.Instance.IslandMapPopup.IslandMap.PirateBar.gameObject });
    }

    /// <summary>
    /// Clears the modal for every state, including None and FinishedTutorial, which then return
    /// before the hand animation is cancelled.
    /// </summary>
    private void ExitCurrentState() {
        JellyServiceLocator.GameplayEventBus.ReportCompletedIslandsTutorialCurrentStateExited(CurrentState);
        JellyServiceLocator.InputManager.ClearModal();
        switch (CurrentState) {
            case TutorialStates.TutorialStart:
                GUIManager.Instance.HideNavigationButtons();
                break;
            case TutorialStates.MapOpened:
                GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnShow -= UpgradePopupOpened;
                break;
            case TutorialStates.UpgradePopupOpened:
                GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnHide -= BoughtPirate;
                GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.ShowTutorialPrices = false;
                GUIManager.Instance.IslandMapPopup.IslandMap.HidePirateBar(true);

                GoldBucket.Instance.enabled = true;
                break;
            case TutorialStates.PirateBought:
                GUIManager.Instance.IslandMapPopup.IslandMap.CloseButtonRibbon.gameObject.SetActive(true);
                IslandCashCollector.Instance.ClaimGoldSuccess -= ClaimedGold;
                GUIManager.Instance.IslandMapPopup.IslandMap.DontShowPirateBar = false;
                TopRightMenu.Instance.SetBuyButtonActive(true);
                // Restores the popup's modals and pirate bar after the tutorial restrictions set
                // on entry.
                GUIManager.Instance.IslandMapPopup.SetAllModals();
                GUIManager.Instance.IslandMapPopup.IslandMap.ShowPirateBar();

                // Fires while still in PirateBought, before CurrentState becomes FinishedTutorial.
                if (FinishedTutorial != null) {
                    FinishedTutorial();
                }
                break;

            case TutorialStates.None:
            case TutorialStates.FinishedTutorial:
                return;

            default:
                Debugger.Log("No valid state sent: " + CurrentState, Debugger.LogLevelType.Error);
                break;
        }

        CancelHandAnimaiton();
    }
    #endregion
    #region Private Methods class
    /// <summary>
    /// Schedules PlayHandAnimation by name after HandDelayTime, then every HandRepeatTime seconds,
    /// until CancelHandAnimaiton stops it.
    /// </summary>
    private void StartHandAnimation() {
        InvokeRepeating(HAND_ANIMATION_FUNC_NAME, HandDelayTime, HandRepeatTime);
    }

    private void PlayHandAnimation() {
        if (_currentHandAnimation != TutorialAssets.HandAnimations.ClickToClaim) {
            TutorialAssets.Instance.PlayHandAnimation(_currentHandAnimation);
        }
    }

    /// <summary>
    /// Fades out any hand that is showing and stops the repeating invoke started by
    /// StartHandAnimation.
    /// </summary>
    private void CancelHandAnimaiton() {
        TutorialAssets.Instance.FadeHand();
        CancelInvoke(HAND_ANIMATION_FUNC_NAME);
    }

    #endregion

    /// <summary>
    /// No setup is done here. All state is prepared in TryStartingIslandsTutorial and the state
    /// entry methods.
    /// </summary>
    public override void Init() { }
}
