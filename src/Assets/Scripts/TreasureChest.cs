/*
 * Runs a treasure chest that becomes ready once the player's free slot spin count reaches a
 * threshold from the login response; while ready it shakes and shows god rays. Touching a ready
 * chest zooms the camera in, hides the surrounding UI and makes the lock modal. When the lock
 * reports it is broken, the chest asks the server to open it; on success it plays the lid
 * animation, zooms back out, restores the UI and shows the won amount. A connection failure, an
 * invalid response, or a close-menu event while breaking the lock reverses the zoom and resets the
 * lock instead. CurrentState follows these phases, and _lockedAnimation keeps animation coroutines
 * from overlapping unless a call is forced.
 */
using System.Collections;
using Assets.Scripts.Managers;
using MideRel;
using PirateKings.Input;
using UnityEngine;

public class TreasureChest : JellySingleton<TreasureChest, TreasureChest>, ITouchable
{
    private const string PRESS_LOCKED = "Press Locked";
    private const string OPEN_CHEST = "Chest Open";
    private const string SHAKE_CHEST1 = "Shake 1";
    private const string SHAKE_CHEST2 = "Shake 2";
    private const string LOCK_MOVE_ANIMATION = "Press";

    [SerializeField]
    private GameObject _lockTextObj;

    public Lock Lock;

    public float MinShakeInterval = 1.5f;

    public float MaxShakeInterval = 3.5f;

    public GameObject GodRayParticles;

    public ParticleSystem OpenExplosion;

    public ParticleSystem CoinFlowParticles;

    public ParticleSystem CoinExplosion;

    public TreasureChestInnerCoins InnerCoins;

    public StealText WonAmount;

    public float ShakeIntensity;

    public float ShakeDecay;

    private AnimationType _animationType;
    /// <summary>
    /// Set once the lid has opened; OnTouch ignores every touch after that, and only Init clears
    /// it.
    /// </summary>
    private bool _isOpened;
    /// <summary>
    /// Set only by CheatUnlock in development builds; it replaces the server call with an empty
    /// response and skips the validity check.
    /// </summary>
    private bool _isCheating = false;
    /// <summary>
    /// True while a PlayAnimation coroutine runs; a non-forced call made during that time ends at
    /// once without playing.
    /// </summary>
    private bool _lockedAnimation;

    private MoveTween _wonAmountMoveTween;
    private ScaleTween _wonAmountScaleTween;
    /// <summary>
    /// Kept from the open response until OnZoomedOut shows it after the camera has zoomed back out.
    /// </summary>
    private long _wonAmount;
    /// <summary>
    /// Handle returned by LockInput in ReturnFromConnectionFailure; it is passed to UnlockInput at
    /// the end of that coroutine and again in OnZoomedOut.
    /// </summary>
    private PirateKings.Input.InputLockObject _inputLock;

    public bool IsZoomedIn { get; private set; }

    public bool IsReady { get; private set; }

    public ChestState CurrentState { get; private set; }

    public override void Init()
    {
        // Leaves everything unset when the game manager isn't initialised yet, including the event
        // subscriptions, the collider and the starting state.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        GameManager.Instance.LoggedIn += OnLoggedIn;
        Lock.OnBrokeLock += TryOpeningLid;
        GetComponent<Collider>().enabled = true;

        _isOpened = false;

        _wonAmountMoveTween = WonAmount.GetComponent<MoveTween>();
        _wonAmountScaleTween = WonAmount.GetComponent<ScaleTween>();

        CurrentState = ChestState.NoInteraction;

        AndroidInputManager androidInput = JellyServiceLocator.AndroidInput;
        // Paired with the unsubscribe in OnDestroy so a destroyed chest no longer handles close
        // events.
        androidInput.OnCloseMenu += GotCloseEvent;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AndroidInputManager androidInput = JellyServiceLocator.AndroidInput;
        androidInput.OnCloseMenu -= GotCloseEvent;
    }

    /// <summary>
    /// Returns true while zooming, which ignores the event, and while breaking the lock, which
    /// aborts back to the zoomed-out view. In NoInteraction it returns false.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (CurrentState == ChestState.ZoomingIn || CurrentState == ChestState.ZoomingOut)
        {
            return true;
        }

        if (CurrentState == ChestState.BreakingLock)
        {
            // The state changes before the coroutine starts, so a second close event during the
            // return hits the zooming check above.
            CurrentState = ChestState.ZoomingOut;
            StartCoroutine(ReturnFromConnectionFailure());

            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops the shake loop, waits for a shake clip to finish, stops every clip, then plays the
    /// requested clip and waits its length before releasing _lockedAnimation. A forced None call
    /// therefore cancels shaking and the current clip, then returns.
    /// </summary>
    public IEnumerator PlayAnimation(AnimationType animationType, bool forcePlay = false)
    {
        if (_lockedAnimation && !forcePlay)
        {
            yield break;
        }

        _lockedAnimation = true;

        StopShakingChest();
        if (GetComponent<Animation>().IsPlaying(SHAKE_CHEST1) || GetComponent<Animation>().IsPlaying(SHAKE_CHEST2))
        {
            // Waits the length of Shake 1 whichever of the two shake clips is playing.
            yield return new WaitForSeconds(GetComponent<Animation>()[SHAKE_CHEST1].length);
        }

        GetComponent<Animation>().Stop();

        string playingAnimation;

        switch (animationType)
        {
            case AnimationType.None:
                _lockedAnimation = false;
                yield break;

            case AnimationType.PressLocked:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureJump);
                playingAnimation = PRESS_LOCKED;
                break;

            case AnimationType.OpenChest:
                playingAnimation = OPEN_CHEST;
                // Waits one clip length here, before the shared Play below, and then waits the
                // same length again after playing.
                yield return new WaitForSeconds(GetComponent<Animation>()[OPEN_CHEST].length);
                break;

            case AnimationType.ShakeChest1:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestReadyShake);
                playingAnimation = SHAKE_CHEST1;
                break;

            case AnimationType.ShakeChest2:
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestReadyShake);
                playingAnimation = SHAKE_CHEST2;
                break;

            case AnimationType.MoveLock:
                playingAnimation = LOCK_MOVE_ANIMATION;
                break;

            default:
                _lockedAnimation = false;
                Debug.LogError("Attempted to play unhandled treasure chest animation.");
                yield break;
        }

        GetComponent<Animation>().Play(playingAnimation);
        // The lock is held for exactly the clip's length, so the next non-forced animation can
        // start only once this one has run.
        yield return new WaitForSeconds(GetComponent<Animation>()[playingAnimation].length);

        _lockedAnimation = false;
    }

    /// <summary>
    /// Undoes the zoom-in: it stops the camera shake, hides the break-the-lock UI, shows the lock
    /// text again, resets the lock and locks input. It then zooms out, re-enables touching and
    /// restores the slot machine and menus. After 1.2 s it shows the navigation buttons and frees
    /// input. ZoomedOutAfterFail returns the state to NoInteraction once the zoom finishes.
    /// </summary>
    private IEnumerator ReturnFromConnectionFailure()
    {
        IsZoomedIn = false;
        StartCoroutine(PlayAnimation(AnimationType.None, true));
        CameraShake.Instance.Stop();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.BreakTheLock.Hide();
        _lockTextObj.SetActive(true);
        Lock.Reset();

        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "ReturnFromConnectionFailure", false));

        yield return new WaitForEndOfFrame();

        StartCoroutine(CameraManager.Instance.ZoomOnChest(true, ZoomedOutAfterFail));
        GetComponent<Collider>().enabled = true;

        SlotMachine.Instance.Move(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

        yield return new WaitForSeconds(1.2f);

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);

        JellyServiceLocator.InputManager.ClearModal();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    private void ZoomedOutAfterFail()
    {
        CurrentState = ChestState.NoInteraction;
    }

    private void OnLoggedIn(LoginResponse response)
    {
        UpdateTreasureChestState(response.FreeSlotSpinsCount);
    }

    /// <summary>
    /// With a threshold of 10, a count of 10 or more makes the chest ready, and 9 clears it. The
    /// lock receives the raw count in both cases.
    /// </summary>
    public void UpdateTreasureChestState(int freeSlotSpinCount)
    {
        if (freeSlotSpinCount >= LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount)
        {
            IsReady = true;
            GodRayParticles.SetActive(true);
            // Does nothing when the chest object is inactive in the hierarchy.
            StartShakingChest();
        }
        else
        {
            IsReady = false;
            GodRayParticles.SetActive(false);
        }

        Lock.SetTreasureChestDaysLeft(freeSlotSpinCount);
    }

    /// <summary>
    /// Invoked through Lock.OnBrokeLock. The state becomes ZoomingOut at once, so close events are
    /// ignored while the server reply is pending.
    /// </summary>
    private void TryOpeningLid()
    {
        CurrentState = ChestState.ZoomingOut;

        if (_isCheating)
        {
            OnOpenChestResponse(new OpenChestResponse());
        }
        else
        {
            CKMClient ckm = JellyServiceLocator.CkmClient;
            JellyServiceLocator.TraceLogManager.WriteEntry("Requesting to open chest: Cash before: " + ckm.LatestPlayerImage.Cash);
            ckm.OpenChest(OnOpenChestResponse);
        }
    }

    private void OnOpenChestResponse(OpenChestResponse openChestResponse)
    {
        // A failed connection and an invalid non-cheat response both reverse the zoom; in those
        // cases IsReady stays true and the chest can be tried again.
        if (openChestResponse.IsConnectionFailure)
        {
            StartCoroutine(ReturnFromConnectionFailure());
            return;
        }

        if (!_isCheating && !openChestResponse.IsValid)
        {
            Debug.LogError(string.Format("An error occured: {0}", openChestResponse.ErrorCode));
            StartCoroutine(ReturnFromConnectionFailure());
            return;
        }

        // Cleared before the lid opens, so the chest stops counting as ready.
        IsReady = false;

        Assets.Scripts.Managers.OpenGraph.PostUnlockTreasureChest(JellyServiceLocator.PirateKingsFacebook.FirstName);

        _wonAmount = openChestResponse.WonAmount;

        AnalyticsManager.AddEarnings(_wonAmount);
        AnalyticsManager.SetChestEarningAmount(_wonAmount);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestExplosion);

        AchievementManager.OnChestOpen();
        AchievementManager.OnCashGain(openChestResponse.WonAmount);

        AnalyticsManager.LogDailyChestOpened(openChestResponse.WonAmount);

        StartCoroutine(OpenLid());
    }

    /// <summary>
    /// First a forced None stops shaking. The forced OpenChest then runs to completion, and after
    /// 0.5 s the camera zooms out with OnZoomedOut as the callback. After a further second the cash
    /// display animates to the latest player cash, and the token countdown appears last.
    /// </summary>
    private IEnumerator OpenLid()
    {
        yield return StartCoroutine(PlayAnimation(AnimationType.None, forcePlay: true));

        JellySingletonHolder<GUIManager, GUIManager>.Instance.BreakTheLock.Hide();
        yield return StartCoroutine(PlayAnimation(AnimationType.OpenChest, forcePlay: true));

        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestCashCount);

        StartCoroutine(CameraManager.Instance.ZoomOnChest(true, OnZoomedOut));
        GetComponent<Collider>().enabled = true;

        // From here OnTouch returns immediately.
        _isOpened = true;

        SlotMachine.Instance.Move(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

        yield return new WaitForSeconds(1f);

        CKMClient ckm = JellyServiceLocator.CkmClient;
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(ckm.LatestPlayerImage.Cash, isAnimated: true);

        yield return StartCoroutine(TokenCountdown.Instance.Show());
    }

    /// <summary>
    /// Final step of the success path. "N0" formats with group separators, for example 12500
    /// becomes "12,500" in an English culture, before the move and scale tweens play.
    /// </summary>
    private void OnZoomedOut()
    {
        JellyServiceLocator.InputManager.ClearModal();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        WonAmount.UpdateText(_wonAmount.ToString("N0"));
        _wonAmountMoveTween.Play();
        _wonAmountScaleTween.Play();

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);

        CurrentState = ChestState.NoInteraction;
        IsZoomedIn = false;
    }

    /// <summary>
    /// Hides the lock's renderer, collider and cracks, emits 50 burst particles and swaps the god
    /// rays for the inner coin glow. The coin explosion runs for 0.3 s; the coin flow starts 1 s
    /// later and runs for 1.25 s.
    /// </summary>
    public void DestroyLock()
    {
        Lock.LockParts.Play();

        _lockTextObj.SetActive(false);
        Lock.GetComponent<Renderer>().enabled = false;
        Lock.GetComponent<Collider>().enabled = false;
        Lock.LockCracksRenderer.enabled = false;

        OpenExplosion.Emit(50);

        GodRayParticles.SetActive(false);

        InnerCoins.GlowEffect.SetActive(true);

        StartCoroutine(PlayCoinExplosion());
        StartCoroutine(PlayCoinCollectAnimation());
    }

    private IEnumerator PlayCoinExplosion()
    {
        CoinExplosion.Play();
        yield return new WaitForSeconds(0.3f);
        CoinExplosion.Stop();
    }

    private IEnumerator PlayCoinCollectAnimation()
    {
        yield return new WaitForSeconds(1f);

        CoinFlowParticles.Play();
        InnerCoins.Hide();
        yield return new WaitForSeconds(1.25f);
        CoinFlowParticles.Stop();
    }

    /// <summary>
    /// Ignored once opened. The forced None call interrupts any running animation before either
    /// branch runs.
    /// </summary>
    public void OnTouch()
    {
        if (_isOpened)
        {
            return;
        }

        StartCoroutine(PlayAnimation(AnimationType.None, true));

        if (IsReady)
        {
            CurrentState = ChestState.ZoomingIn;
            IsZoomedIn = true;

            // The lock object is made modal and the chest collider is turned off below, so the
            // chest can't be touched again while zoomed in.
            JellyServiceLocator.InputManager.SetModal(Lock.gameObject);

            StartCoroutine(CameraManager.Instance.ZoomOnChest(false, FinishedZoomingIn));
            TokenCountdown.Instance.Hide();
            GetComponent<Collider>().enabled = false;

            SlotMachine.Instance.Move(false);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
        }
        else
        {
            AnalyticsManager.LogDailyLockedChestClicked(Lock.DaysLeft);
            // Not forced. If a shake clip was playing, the forced None above is still waiting and
            // holds _lockedAnimation, so this press animation ends without playing; the popup
            // still shows.
            StartCoroutine(PlayAnimation(AnimationType.PressLocked));
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTreasureChestPopup();
        }
    }

    /// <summary>
    /// Reached when the zoom-in completes; only from this state does a close event abort back out.
    /// </summary>
    private void FinishedZoomingIn()
    {
        CurrentState = ChestState.BreakingLock;
    }

    public void OnRelease()
    {
    }

    /// <summary>
    /// Started by name because StopCoroutine with a string stops only coroutines that were started
    /// with that same string.
    /// </summary>
    public void StartShakingChest()
    {
        if (IsReady && gameObject.activeInHierarchy)
        {
            StartCoroutine("ShakeChest");
        }
    }

    /// <summary>
    /// The guard skips the stop call when the object is inactive in the hierarchy.
    /// </summary>
    public void StopShakingChest()
    {
        if (gameObject.activeInHierarchy)
        {
            StopCoroutine("ShakeChest");
        }
    }

    /// <summary>
    /// Alternates the two shake clips, waiting each clip's length plus a random gap between
    /// MinShakeInterval and MaxShakeInterval. With a 1 s clip and a gap of 2.2 s, the next shake
    /// starts 3.2 s later. The shakes are not forced, so a held animation lock skips them.
    /// </summary>
    private IEnumerator ShakeChest()
    {
        bool firstAnim = true;
        while (true)
        {
            string curAnimName;

            if (firstAnim)
            {
                curAnimName = SHAKE_CHEST1;

                StartCoroutine(PlayAnimation(AnimationType.ShakeChest1));
                firstAnim = false;
            }
            else
            {
                curAnimName = SHAKE_CHEST2;

                StartCoroutine(PlayAnimation(AnimationType.ShakeChest2));
                firstAnim = true;
            }

            yield return new WaitForSeconds(GetComponent<Animation>()[curAnimName].length + UnityEngine.Random.Range(MinShakeInterval, MaxShakeInterval));
        }
    }

    /// <summary>
    /// Has no effect outside development configuration. Otherwise it passes the exact threshold so
    /// the chest becomes ready without real spins.
    /// </summary>
    private void CheatUnlock()
    {
        if (!JellyServiceLocator.GameConfig.IsDevelopment)
        {
            return;
        }

        _isCheating = true;

        UpdateTreasureChestState(LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount);
    }

    public void OnLidOpen()
    {
        CameraShake.Instance.Shake(0.3f, 0.02f);
    }

    [System.Serializable]
    public enum AnimationType
    {
        None,
        PressLocked,
        OpenChest,
        ShakeChest1,
        ShakeChest2,
        MoveLock
    }

    /// <summary>
    /// Normal order is NoInteraction, ZoomingIn, BreakingLock, ZoomingOut, then NoInteraction
    /// again; a failure also passes through ZoomingOut.
    /// </summary>
    public enum ChestState
    {
        NoInteraction,
        ZoomingIn,
        BreakingLock,
        ZoomingOut
    }
}
