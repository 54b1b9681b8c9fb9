/*
 * Drives the camera-animated moves between the game's screens: the wheel, the slot machine, the
 * player's island, and the steal, attack and island-viewing screens. A swipe goes through
 * HandleSwipe, or a caller uses TransitionTo or TransitionPromised. The coroutine checks its
 * guards and closes open UI. It then starts the camera animation, tears down the old screen's
 * extras, sets up the new screen and records the target in TransitioningState. The move ends when
 * the camera raises OnAnimationComplete. OnCameraAnimationComplete then commits CurrentState,
 * raises the end events, clears IsTransitioning and runs the stored finish callback, so every path
 * must pair each start with that completion.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings;
using RSG;
using UnityEngine;
using PirateKings.Input;
using PirateKings.GUI;

public class TransitionManager : JellySingleton<TransitionManager, TransitionManager>
{
    #region events
    /// <summary>
    /// Raised before the view changes, with the old state, the new state and the camera animation
    /// duration that CameraManager.Animate returned.
    /// </summary>
    public event Action<TransitionState, TransitionState, float> OnTransitionStart;
    public event Action<TransitionState> OnTransitionEnd;
    /// <summary>
    /// Raised by the CurrentState setter on every assignment, even when the value does not change.
    /// </summary>
    public System.Action Transitioned;
    #endregion

    #region Members

    private TransitionState _currentState;
	private GameObject __spillBubbleCollider;
	
	/// <summary>
	/// Looks the object up by name on first use and caches it. While the lookup returns null, each
	/// access searches the scene again.
	/// </summary>
	private GameObject _spillBubbleCollider {
		get {
			if (__spillBubbleCollider == null) {
				__spillBubbleCollider = GameObject.Find("Spill bubble collider");
			}
			return __spillBubbleCollider;
		}
	}

	private int _targetAnchorNumber;
    /// <summary>
    /// Holds the caller's callback from the moment a transition passes its guards until
    /// OnCameraAnimationComplete runs and clears it. TransitionPromisedRoutine compares against it
    /// to tell a pending transition from a rejected one.
    /// </summary>
    private Action _transitionFinishCallback = null;

    #endregion

    #region Properties
    /// <summary>
    /// The state being moved to, written at the end of TransitionTo and copied into CurrentState
    /// only when the camera animation completes.
    /// </summary>
    public TransitionState TransitioningState { get; private set; }
    public bool IsTransitioning { get; private set; }

    public TransitionState CurrentState
    {
        get
        {
            return _currentState;
        }

        private set
        {
            _currentState = value;
            if(Transitioned != null)
            {
                Transitioned();
            }
        }
    }

    /// <summary>
    /// True only on the Attack and Steal screens.
    /// </summary>
    public bool IsOnMingleScreen
    {
        get
        {
            return CurrentState == TransitionState.Attack || CurrentState == TransitionState.Steal;
        }
    }
    #endregion

    #region Initialization

    /// <summary>
    /// If GameManager is not initialised, nothing is subscribed, so swipes and camera completions
    /// are never handled by this instance.
    /// </summary>
    void Start()
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        CurrentState = TransitionState.Wheel;

        JellyServiceLocator.InputManager.OnSwipe += HandleSwipe;

        DailySpin.Instance.gameObject.SetActive(false);

        CameraManager.Instance.OnAnimationComplete += OnCameraAnimationComplete;
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// xPercent and yPercent are used as screen fractions of the swipe. For example, on the wheel a
    /// left swipe at x 0.8, y 0.5 passes both thresholds and opens the island view, while an up
    /// swipe at y 0.2 opens the slot machine. Closed is not handled and reaches the default branch,
    /// which throws.
    /// </summary>
    public void HandleSwipe(SwipeDirection direction, float xPercent, float yPercent)
    {
        if (IsTransitioning)
        {
            return;
        }

        switch (CurrentState)
        {
            case TransitionState.Wheel:

                if (direction == SwipeDirection.Left && 0.66f <= xPercent && 0.15f <= yPercent)
                {
                    StartCoroutine(TransitionTo(TransitionState.MyIslandView));
                }
                else if (direction == SwipeDirection.Up && yPercent <= 0.22f)
                {
                    StartCoroutine(TransitionTo(TransitionState.SlotMachine, TransitionTrigger.Swipe));
                }
                break;

            case TransitionState.SlotMachine:

                if (direction == SwipeDirection.Down && yPercent >= 0.6f)
                {
                    StartCoroutine(TransitionTo(TransitionState.Wheel));
                }
                break;

            case TransitionState.MyIslandView:

                if (JellyServiceLocator.IslandShop.IsOpen)
                {
                    return; //disable swiping when shop is open
                }
                // The two checks are separate ifs, but they need different directions, so at most
                // one transition starts per swipe.
                if (direction == SwipeDirection.Right && xPercent <= 0.25f)
                {
                    StartCoroutine(TransitionTo(TransitionState.Wheel));
                }
                if (direction == SwipeDirection.Up && yPercent <= 0.46f && yPercent >= 0.1f)
                {
                    StartCoroutine(TransitionTo(TransitionState.SlotMachine, TransitionTrigger.Swipe));
                }

                break;
            case TransitionState.Steal:
                break;
            case TransitionState.Attack:
                break;
            case TransitionState.ViewIsland:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    #endregion

    /// <summary>
    /// Callback is only invoked when the transition completes, or right away when newState equals
    /// the current state. If a guard stops the coroutine early, the callback is dropped.
    /// </summary>
    public IEnumerator TransitionTo(TransitionState newState, TransitionTrigger trigger = TransitionTrigger.None, Action Callback = null)
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            yield break;
        }

        if (IsTransitioning)
        {
            yield break; //already transitioning
        }
        // Runs before the tutorial guard below, so the collider is toggled even when that guard
        // then cancels the move.
        _spillBubbleCollider.SetActive(newState == TransitionState.Wheel);

		//  If set to false, then this prevents transition.
		if (TutorialManager.Instance.CanFreeSwipe == false)
		{
			if (CurrentState == TransitionState.Wheel
                && newState == TransitionState.MyIslandView)
			{
                if (TutorialManager.Instance.CanSwipeToIsland == false)
                {
                    yield break;
                }
			}
			else if (CurrentState == TransitionState.MyIslandView
                && newState == TransitionState.Wheel)
			{
                if (TutorialManager.Instance.CanSwipeToWheel == false)
                {
                    yield break;
                }
            }
            else if (CurrentState != TransitionState.Attack && CurrentState != TransitionState.Steal 
                     && newState != TransitionState.Attack  && newState != TransitionState.Steal)
            {
                yield break;
            }
		}

        GUIManager.Instance.HideNavigationButtons();

        // Set before the draggable UI wait, so a second TransitionTo started during that wait
        // exits at the IsTransitioning check.
        IsTransitioning = (newState != CurrentState);

        var mainMenu = JellyServiceLocator.MainMenuInterface;
        if (mainMenu.IsDraggableUiOpen)
        {
            yield return StartCoroutine(mainMenu.WaitDraggableSlideClose());
        }
        // Requesting the current state runs no animation and raises no events. It only clears the
        // flag and calls the callback at once.
        if (newState == CurrentState)
        {
            IsTransitioning = false;

            if (Callback != null)
            {
                Callback();
            }
            yield break;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry("View transition from: " + CurrentState + " to: " + newState, "Main");

        if (JellyServiceLocator.IslandShop.IsOpen)
        {
            yield return StartCoroutine(JellyServiceLocator.IslandShop.WaitSlideClose());
        }
        if (GUIManager.Instance.FinishedIsland.IsVisible)
        {
            GUIManager.Instance.HideFinishIsland();
        }
        if (IslandNameView.Instance.IsOpen)
        {
            IslandNameView.Instance.Hide(false);
        }
        // Stored only after every early exit has passed, which is what lets
        // TransitionPromisedRoutine detect a started transition.
        _transitionFinishCallback = Callback;

        if (JellyServiceLocator.MainMenuInterface.IsActiveSelf)
        {
            mainMenu.Close();
        }

        // From here until OnCameraAnimationComplete, CurrentState still holds the old screen, and
        // both switches below rely on that.
        float cameraAnimationTime = CameraManager.Instance.Animate(CurrentState, newState);
        if (OnTransitionStart != null)
        {
            OnTransitionStart(CurrentState, newState, cameraAnimationTime);
        }
        JellyServiceLocator.GameplayEventBus.ReportCameraTransitionStart(CurrentState, newState);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.Transition);
        switch (CurrentState)
        {
            case TransitionState.Wheel:
                // The player island is moved away only when heading to the wheel's other views. It
                // stays put for Attack, Steal and ViewIsland, where the completion handler
                // deactivates it instead.
                if (newState != TransitionState.Attack && newState != TransitionState.Steal && newState != TransitionState.ViewIsland)
                {
                    IslandManager.Instance.MovePlayerIsland(false);
                }
                GUIManager.Instance.HidePromotionalIcon();
                break;
            case TransitionState.SlotMachine:
                AnalyticsManager.LogDailyBonusExit();
                TutorialManager.Instance.OnCloseDaily();
                GUIManager.Instance.HideBuyTokensButton();
                TokenCountdown.Instance.Hide();
                TreasureChest.Instance.StopShakingChest();
                break;

            case TransitionState.MyIslandView:
                if (IslandNameView.Instance.IsOpen)
                {
                    IslandNameView.Instance.Hide(false);
                }
                if (GUIManager.Instance.FinishedIsland.IsVisible)
                {
                    GUIManager.Instance.HideFinishIsland();
                }
                JellyServiceLocator.ActionPopupManager.Hide();
                break;

            case TransitionState.Steal:
                break;

            // The player island is reactivated here because entering ViewIsland, Attack or Steal
            // deactivates it on completion.
            case TransitionState.ViewIsland:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
                break;
            case TransitionState.Attack:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        switch (newState)
        {
            case TransitionState.Wheel:
                TutorialManager.Instance.OnWheelView();
                // CurrentState is the screen being left, so the wheel is shown again only when
                // arriving from a screen other than the slot machine or island view.
                if(CurrentState != TransitionState.SlotMachine && CurrentState != TransitionState.MyIslandView)
                {
                    Wheel.Instance.ShowWheel();
                }
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
                // The island will be animated by the treasure manager
                if (!FinishIslandTreasure.Instance.IsPlaying)
                {
                    IslandManager.Instance.MovePlayerIsland(true);
                }
                break;
            case TransitionState.SlotMachine:
                DailySpin.Instance.gameObject.SetActive(true);
                AnalyticsManager.LogDailyBonusEnter(trigger.ToString(), SlotMachine.Instance.HasFreeCoin, TreasureChest.Instance.IsReady);
                if (SlotMachine.Instance.InsertedCoin != null)
                {
                    SlotMachine.Instance.InsertedCoin.ResetState();
                    SlotMachine.Instance.InsertedCoin = null;
                }
                break;
            case TransitionState.MyIslandView:
                TutorialManager.Instance.OnIslandView();
                break;
            case TransitionState.Steal:
                GUIManager.Instance.TopRightMenu.SetBuyButtonActive(false);
                break;
            case TransitionState.ViewIsland:
                IslandManager.Instance.AttackIsland.gameObject.SetActive(true);
                break;
            case TransitionState.Attack:
                GUIManager.Instance.TopRightMenu.SetBuyButtonActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException("newState");
        }

        // Written last, after all setup, for OnCameraAnimationComplete to read.
        TransitioningState = newState;
    }

    /// <summary>
    /// Returns at once. The promise resolves when the transition's finish callback runs, and is
    /// rejected if TransitionTo exits before storing it.
    /// </summary>
    public IPromise TransitionPromised(TransitionState newState, TransitionTrigger trigger = TransitionTrigger.None)
    {
        Promise promise = new Promise();
        StartCoroutine(TransitionPromisedRoutine(promise, newState, trigger));
        return promise;
    }

    private IEnumerator TransitionPromisedRoutine(Promise promise, TransitionState newState, TransitionTrigger trigger)
    {
        bool done = false;
        Action onDone = () => { done = true; promise.Resolve(); };
        yield return StartCoroutine(TransitionTo(newState, trigger, onDone));
        // If onDone has not run but is the stored finish callback, the camera animation is still
        // pending and will resolve the promise later. If it is not stored, a guard cancelled the
        // move and the promise would otherwise never settle.
        if (!done && _transitionFinishCallback != onDone)
        {
            promise.Reject(new InvalidOperationException("Transition to " + newState + " was not started"));
        }
    }

    /// <summary>
    /// The first switch still sees the old state and deactivates that screen's objects. Only after
    /// that is the new state committed, the events raised and the new screen's UI enabled.
    /// </summary>
    private void OnCameraAnimationComplete()
    {
        switch (CurrentState)
        {
            case TransitionState.Wheel:
                Wheel.Instance.HideWheel();
                break;

            case TransitionState.SlotMachine:
                DailySpin.Instance.gameObject.SetActive(false);
                break;

            case TransitionState.MyIslandView:
                break;

            case TransitionState.Steal:
                IslandManager.Instance.DisableStealIslands();
                break;

            case TransitionState.Attack:
                IslandManager.Instance.DisableViewIsland();
                break;
            case TransitionState.ViewIsland:
                IslandManager.Instance.DisableViewIsland();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Assigning here fires Transitioned, before OnTransitionEnd and the event bus report.
        CurrentState = TransitioningState;

        if (OnTransitionEnd != null)
        {
            OnTransitionEnd(TransitioningState);
        }
        JellyServiceLocator.GameplayEventBus.ReportCameraTransitionEnd(CurrentState);

        // Cleared before the per-state setup below, so a transition started from within this setup
        // or from the finish callback is not blocked.
        IsTransitioning = false;


        // Disabled for every state, then re-enabled only for Wheel, SlotMachine and MyIslandView.
        IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = false;

        if (TransitioningState == TransitionState.Wheel)
        {
            // Show any popups that are ready to show after finishing the transition
            GUIManager.Instance.ShowQueuedPopups();
        }

        switch (TransitioningState)
        {
            case TransitionState.Wheel:
                GUIManager.Instance.TopRightMenu.SetBuyButtonActive(true);

                IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = true;
                CashKingBar.Instance.ChangeCashKing(false);
                JellyServiceLocator.PirateKingsButton.OnTransitionToWheelComplete();
                GUIManager.Instance.ShowPromotionalIcon();
                break;

            case TransitionState.SlotMachine:
                IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = true;
                GUIManager.Instance.ShowBuyTokensButton();
                StartCoroutine(TokenCountdown.Instance.Show());
                TreasureChest.Instance.StartShakingChest();
                break;

            case TransitionState.MyIslandView:
                IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = true;
                // A completed island shows the finish view. Otherwise the island name view opens
                // unless it is already open, and the final island message can show in addition to
                // either.
                if (IslandManager.Instance.CheckIslandCompletion())
                {
                    GUIManager.Instance.ShowFinishIsland();
                }
                else if( !IslandNameView.Instance.IsOpen)
                {
                    StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
                }
                if(IslandManager.Instance.DidFinishMaxIsland){
                    GUIManager.Instance.ShowFinalIslandMessage();
                }
                break;

            case TransitionState.Steal:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
                break;

            case TransitionState.Attack:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
                break;

            case TransitionState.ViewIsland:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
        // Runs last, after the new state's setup, and is cleared so each callback fires once.
        // TransitionPromised resolves its promise here.
        if (_transitionFinishCallback != null)
        {
            _transitionFinishCallback();
            _transitionFinishCallback = null;
        }
    }

    public override void Init()
	{
	}

	#region Cleanup

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the start and end subscribers so they are not invoked after this instance is
		// gone.
		OnTransitionStart = null;
		OnTransitionEnd = null;
	}

	#endregion

	#region Nested type: TransitionState

	public enum TransitionState
	{
        Wheel = 0,
		SlotMachine = 1,
		MyIslandView = 2,
		Steal = 3,
		Attack = 4,
		ViewIsland = 5,
		/// <summary>
		/// Has no branch in any switch of this class, so HandleSwipe, TransitionTo or
		/// OnCameraAnimationComplete throw ArgumentOutOfRangeException when they meet it.
		/// </summary>
		Closed = 6
	}

    /// <summary>
    /// Only used as its name string in the analytics call made on entering the slot machine.
    /// </summary>
    public enum TransitionTrigger
    {
        None,
        MenuButton,
        Swipe,
        Loading,
        DailyMiniPopup
    }

    #endregion
}
