/*
 * Runs the free chest reward popup for a VideoBonusClaimResponseData. Initialize subscribes to the
 * gameplay chest UI trigger, the claim button, the reward animation signals and the chest idle
 * signals, and then starts a sequence chosen by prize type. Currency-style prizes lock input to
 * uGUI and hand off to the FX manager, while pirate avatar prizes close the view and dispatch the
 * avatar sequence signal. The chest UI trigger fills in the win text, and the reward-update signal
 * is sent either when the animation ends or when coins hit the top bar, depending on prize type.
 * Claiming hides the view, swaps the input lock, hides the background and dispatches the claimed
 * signal. Remove undoes all of this.
 */
using MideRel;
using PirateKings.Assets.Scripts.Managers.Analytics;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Signals.Popups;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using strange.extensions.mediation.api;

public class FreeChestPopupMediator : BasePopupMediator<VideoBonusClaimResponseData>
{
    [Inject]
    public FreeChestPopupView View { get; set; }

    [Inject]
    public ILegacyInputManager InputManager { get; set; }

    [Inject]
    public IncentiveClaimButtonClickedSignal ClaimButtonClickedSignalSignal { get; set; }

    [Inject]
    public ChestRewardAnimationEndedSignal RewardAnimationEnded { get; set; }

    [Inject]
    public RewardedCoinsHitTopBarSignal RewardedCoinsHitTopBar { get; set; }

    [Inject]
    public HideBackgroundSignal HideBackgroundSignal { get; set; }

    [Inject]
    public WoodenChestIdleStartSignal WoodenChestIdleStart { get; set; }

    [Inject]
    public WoodenChestIdleEndSignal WoodenChestIdleEnd { get; set; }

    [Inject]
    public IncentivePirateAvatarRewardSequenceSignal PirateAvatarRewardSequenceSignal { get; set; }

    [Inject]
    public UpdateIncetiveRewardSignal UpdateRewardSignal { get; set; }

    [Inject]
    public BackgroundClickedSignal BackgroundClickedSignal { get; set; }

    /// <summary>
    /// LockInput overwrites this handle each time, so UnlockInput releases only the most recently
    /// taken lock.
    /// </summary>
    private InputLockObject _inputLock;

    protected override void Initialize()
    {
        SubscribeToIncentiveChestUiTriggerEvent();
        SubscribeToClaimButtonClickedEvent();
        SubscribeToChestRewardAnimationSignals();
        SubscribeToWoodenChestIdleEvents();
        StartRewardSequence();
    }

    private void SubscribeToWoodenChestIdleEvents()
    {
        WoodenChestIdleStart.AddListener(OnWoodenChestIdleStart);
        WoodenChestIdleEnd.AddListener(OnWoodenChestIdleEnd);
    }

    private void UnsubscribeFromWoodenChestIdleEvents()
    {
        WoodenChestIdleStart.RemoveListener(OnWoodenChestIdleStart);
        WoodenChestIdleEnd.RemoveListener(OnWoodenChestIdleEnd);
    }


    private void SubscribeToIncentiveChestUiTriggerEvent()
    {
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger -= ShowYouWonText;
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger += ShowYouWonText;
    }

    private void SubscribeToChestRewardAnimationSignals()
    {
        RewardAnimationEnded.AddListener(OnRewardAnimationEnded);
        RewardedCoinsHitTopBar.AddListener(OnRewardedCoinsHitTopBar);
    }

    private void SubscribeToClaimButtonClickedEvent()
    {
        View.ClaimButtonClicked -= OnClaimButtonClicked;
        View.ClaimButtonClicked += OnClaimButtonClicked;
    }

    /// <summary>
    /// Background clicks are listened for only while the wooden chest is idle: the listener is
    /// added on idle start and removed on idle end or after the first handled click.
    /// </summary>
    private void SubscribeBackgroundClickedSignal()
    {
        BackgroundClickedSignal.AddListener(HandleBackgroundClicked);
    }

    private void OnWoodenChestIdleStart()
    {
        SubscribeBackgroundClickedSignal();
    }

    private void OnWoodenChestIdleEnd()
    {
        UnsubscribeBackgroundClickedSignal();
    }

    private void StartRewardSequence()
    {
        // A prize type outside these cases matches nothing, so no input lock is taken and no
        // reward sequence starts here.
        switch (PopupData.ChestPrizeType)
        {
            case ChestsTriggerController.ChestPrizeType.Cash:
            case ChestsTriggerController.ChestPrizeType.Spins:
            case ChestsTriggerController.ChestPrizeType.Stars:
            case ChestsTriggerController.ChestPrizeType.Shields:
            case ChestsTriggerController.ChestPrizeType.SlotCoins:
                LockInput(InputMode.UGuiOnly);
                // Only this branch locks input to uGUI; the avatar branch below leaves input
                // unlocked.
                JellySingletonHolder<FXManager, FXManager>.Instance.RewardRecivedHandler(PopupData.ChestPrizeType);
                break;
            case ChestsTriggerController.ChestPrizeType.PirateAvatar:
            case ChestsTriggerController.ChestPrizeType.SpecialPirateAvatar:
                StartPirateAvatarRewardSequence();
                break;
        }
    }

    private void StartPirateAvatarRewardSequence()
    {
        // The view closes before the validity check, so an invalid response still closes the popup
        // and only writes a log line.
        CloseView(View);

        // The null test runs first and short-circuits, so IsValid is read only when a
        // BuyChestResponse is present.
        if (PopupData.VideoBonusClaimResponse.Prize.BuyChestResponse == null || !PopupData.VideoBonusClaimResponse.IsValid)
        {
            Debugger.Log("Invalid VideoBonusClaimResponse");
            return;
        }

        PirateAvatarRewardSequenceSignal.Configure(PopupData.VideoBonusClaimResponse);
        PirateAvatarRewardSequenceSignal.Dispatch();
    }

    /// <summary>
    /// A close request takes the same path as pressing claim, so the reward is still reported as
    /// claimed.
    /// </summary>
    protected override void ClosePopupRequested()
    {
        OnClaimButtonClicked();
    }

    private void OnRewardAnimationEnded()
    {
        // Cash is skipped because OnRewardedCoinsHitTopBar sends its update, so each prize type
        // updates from only one of these two signals; the view closes whatever the type.
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            UpdateIncentiveReward(PopupData.ChestPrizeType);
        }

        CloseView(View);
    }

    private void OnRewardedCoinsHitTopBar()
    {
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            return;
        }

        UpdateIncentiveReward(PopupData.ChestPrizeType);
    }

    private void OnRewardAnimationStarted()
    {
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            return;
        }

        UpdateIncentiveReward(PopupData.ChestPrizeType);
    }

    private void UpdateIncentiveReward(ChestsTriggerController.ChestPrizeType prizeType)
    {
        // The injected signal carries its data in properties, so both must be set before Dispatch,
        // and they keep their values until the next update.
        UpdateRewardSignal.PrizeType = prizeType;
        UpdateRewardSignal.Amount = GetPrizeAmount();
        UpdateRewardSignal.Dispatch();
    }

    private long GetPrizeAmount()
    {
        // A missing Amount is sent as 0; for example, a null Amount gives 0 and an Amount of 500
        // gives 500.
        return PopupData.VideoBonusClaimResponse.Prize.Amount ?? 0;
    }

    private void OnClaimButtonClicked()
    {
        // The uGUI-only lock from StartRewardSequence is released and replaced by a lock with
        // InputMode.None, which stays until Remove unlocks it.
        View.Hide();

        UnlockInput();
        LockInput(InputMode.None);
        
        HideBackgroundSignal.Dispatch();
        SendClaimedSignal(PopupData.ChestPrizeType);
    }

    private void SendClaimedSignal(ChestsTriggerController.ChestPrizeType prizeType)
    {
        ClaimButtonClickedSignalSignal.Dispatch(prizeType);
    }

    private void ShowYouWonText()
    {
        // Passes the nullable Amount as it is, unlike GetPrizeAmount, and marks the text as a coin
        // win only for the Cash prize type.
        var winPreTaxes = PopupData.VideoBonusClaimResponse.Prize.Amount;
        var coinChest = PopupData.ChestPrizeType == ChestsTriggerController.ChestPrizeType.Cash;

        View.SetWinAmount(winPreTaxes, coinChest);

        View.EnableUiElements();
        View.ShowYouWonText();

    }

    private void LockInput(InputMode mode)
    {
        _inputLock = InputManager.LockInput(new InputLockRequest(mode,
                                                                 "Free Video Popup Lock",
                                                                 "Lock input during Free Video Popup"));
    }

    private void HandleBackgroundClicked(StrangeUguiDarkBackgrounds.BackgroundType type)
    {
        // The listener is removed after the first handled click, so further clicks during the same
        // idle period do not reach the FX manager.
        JellySingletonHolder<FXManager, FXManager>.Instance.BackgroundClickedHandler();
        UnsubscribeBackgroundClickedSignal();
    }


    /// <summary>
    /// Removes every subscription made in Initialize and by idle start, then releases whichever
    /// input lock is currently held.
    /// </summary>
    protected override void Remove()
    {
        UnsubscribeToIncentiveChestUiTriggerEvent();
        UnsubscribeToClaimButtonClickedEvent();
        UnsubscribeFromChestRewardAnimationSignals();
        UnsubscribeBackgroundClickedSignal();
        UnsubscribeFromWoodenChestIdleEvents();
    
        UnlockInput();
    }

    private void UnlockInput()
    {
        InputManager.UnlockInput(_inputLock);
    }

    private void UnsubscribeToIncentiveChestUiTriggerEvent()
    {
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger -= ShowYouWonText;
    }

    private void UnsubscribeToClaimButtonClickedEvent()
    {
        View.ClaimButtonClicked -= OnClaimButtonClicked;
    }

    private void UnsubscribeFromChestRewardAnimationSignals()
    {
        RewardAnimationEnded.RemoveListener(OnRewardAnimationEnded);
        RewardedCoinsHitTopBar.RemoveListener(OnRewardedCoinsHitTopBar);
    }

    private void UnsubscribeBackgroundClickedSignal()
    {
        BackgroundClickedSignal.RemoveListener(HandleBackgroundClicked);
    }

}
