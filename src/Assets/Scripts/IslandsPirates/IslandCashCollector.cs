/*
 * Tracks the completed-islands gold bucket and pirate upgrades by wrapping
 * CompletedIslandsDataManager queries and CkmClient requests. Awake reads whether the feature is
 * enabled. Start decides the lock state from owned pirates and from the saved and server unlock
 * levels. Initialize runs once the feature is unlocked; it hooks player-state and spin events and
 * starts a one-second polling loop. Each poll reloads the amount and capacity, publishes them, and
 * raises the claim-threshold and max-capacity events once each, until a successful claim resets
 * them. Purchases and claims go to the server asynchronously, and their callbacks update the
 * cached bucket, the cash display and the pirate notification count.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Web_Service;
using MideRel;
using MideRel.Extensions;

public class IslandCashCollector : JellySingleton<IslandCashCollector, IslandCashCollector>
{
	/// <summary>
	/// Claiming needs strictly more than this, so an amount of exactly 100 gives CanClaim false.
	/// </summary>
	private const int CLAIM_THRESHOLD = 100;
	private long _currentGoldAmount;
	private long _currentGoldCapacity;
	private int _islandLevel;

	private bool _isInit;
	private bool _waitingForServerResponse;
	/// <summary>
	/// One-shot guards for the threshold and max-capacity events; they are cleared only after a
	/// successful claim, and only while threshold listeners exist.
	/// </summary>
	private bool _didFireClaimThresholdEvent;
	private bool _didFireReachedMaxGoldEvent;
	/// <summary>
	/// Set in OnPlayerStateChanged while a wheel or slot spin is running, so the notification
	/// refresh waits for that spin's finish handler.
	/// </summary>
	private bool _needUpdateAfterSpin;
	private bool _needUpdateAfterSlotSpin;

	public event Action<float> UpdateGoldPercentage;
	public event Action<long> UpdateGoldAmount;
	public event Action PurchasedPirateSuccess;
	public event Action PurchasedPirateFail;
	public event Action<long> ClaimGoldSuccess;
	public event Action ClaimGoldFailed;
	public event Action<bool> ChangedLockState;
	public event Action<bool> GoldPassedClaimThreshold;
	public event Action ReachedMaxGoldCapacity;

	public bool IsEnabled { get; private set; }
	public bool IsLocked { get; private set; }
	public int LockLevel { get; private set; }
	public bool RanStart { get; private set; }
	public int BucketLevel { get { return 1; } }

	/// <summary>
	/// Refreshes from the data manager first, so reading it may also raise
	/// GoldPassedClaimThreshold(false); it is true only when the amount exactly equals the
	/// capacity.
	/// </summary>
	public bool HasMaxGold
	{
		get
		{
			UpdateGoldData();
			return CurrentGoldAmount == _currentGoldCapacity;
		}
	}

	public bool CanClaim
	{
		get { return CurrentGoldAmount > CLAIM_THRESHOLD; }
	}

	/// <summary>
	/// Fraction of capacity filled: 250 of 1000 gives 0.25. A zero capacity returns 0 instead of
	/// dividing by zero.
	/// </summary>
	public float GoldPercentage
	{
		get
		{
			if (_currentGoldCapacity == 0)
			{
				return 0;
			}
			return (float) CurrentGoldAmount/(float) _currentGoldCapacity;
		}
	}

	public long CurrentGoldAmount
	{
		get { return _currentGoldAmount; }
	}

	public long GetRelativeGoldRate(int islandIndex, int islandUpgradeLevel)
	{
		return CompletedIslandsDataManager.GetRelativeProductionRate((byte) islandIndex, islandUpgradeLevel);
	}

	public override void Init()
	{

	}

	/// <summary>
	/// Multiplies the manager's total rate by 24, so a rate of 50 gives 1200.
	/// </summary>
	public long GetTotalDailyGoldRate()
	{
		long rate = CompletedIslandsDataManager.GetTotalCashRate();
		return rate*24;
	}

	public long GetIslandDailyGoldRate(int islandIndex, int islandUpgradeLevel)
	{
		long rate = CompletedIslandsDataManager.GetIslandProductionRate((byte) islandIndex, islandUpgradeLevel);
		return rate*24;
	}

	/// <summary>
	/// The pirate count is the island's completed upgrade level as stored by the data manager.
	/// </summary>
	public int GetPirateAmount(int islandIndex)
	{
		return CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(islandIndex);
	}

	public long GetGoldCapacity()
	{
		return CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
	}

	public long GetNextPiratePrice(int islandIndex, int islandUpgradeLevel)
	{
		return CompletedIslandsDataManager.GetUpgradePrice(islandIndex, islandUpgradeLevel);
	}

	/// <summary>
	/// Remembers the island level for the response handler, which uses it to recompute the price
	/// and register the level-up. Any exception from the trace-log write is discarded.
	/// </summary>
	public void TryUpgradeIsland(int islandLevel)
	{
		_islandLevel = islandLevel;
		CkmClient.UpgradeCompletedIsland((byte) islandLevel, OnUpgradeCompletedIslandResponse);
		try
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Going to purchase pirate. Cash before purchase: " + CkmClient.LatestPlayerImage.Cash, "Main");
		}
		catch
		{		}
	}

	private void OnUpgradeCompletedIslandResponse(UpgradeCompleteIslandResponse upgradeCompleteIslandResponse)
	{
		// The level-up is not registered yet, so count + 1 gives the price of the pirate just
		// requested. cashToAdd is the shortfall against current cash, negative when cash exceeded
		// the price, and it goes to the shop manager's response check.
		long price = GetNextPiratePrice(_islandLevel, GetPirateAmount(_islandLevel) + 1);
		long cashToAdd = price - CkmClient.LatestPlayerImage.Cash;
		if (ShopManager.Instance.CheckPurchaseResponse(upgradeCompleteIslandResponse, cashToAdd, PopupTrigger.WorkerPirate))
		{
			// The bucket and island level are updated before the cash display, notifications and
			// success event, so listeners read post-purchase data.
			CompletedIslandsDataManager.UpdateServerCashBucketAmount(upgradeCompleteIslandResponse.CurrentBucketCashAmount);
			CompletedIslandsDataManager.RegisterCompletedIslandLevelUp((byte) _islandLevel);
			GUIManager.Instance.UpdateCash(upgradeCompleteIslandResponse.PlayerState.Cash);
			UserTrackingManager userTracking = JellyServiceLocator.UserTrackingManager;
			userTracking.ReportPirateBought();

            UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);

            PurchasedPirateSuccess.SafeInvoke();
			try
			{
				// A null island in the response is logged as level 1.
				int islandLevel = upgradeCompleteIslandResponse.Island == null ? 1 : upgradeCompleteIslandResponse.Island.Level;
				JellyServiceLocator.TraceLogManager.WriteEntry("Purchased pirate: Island: " + islandLevel + ", Cash after purchase: " + upgradeCompleteIslandResponse.PlayerState.Cash, "Main");
			}
			catch(Exception e)
			{
				MideRel.Logs.JellyLog.Log("Error while trying to write a tracelog: " + e.Message, MideRel.Logs.LogLevelType.Error);
			}
		}
		else
		{
			// Both the failure event and its trace entry happen only when something subscribes.
			if (PurchasedPirateFail != null)
			{
				PurchasedPirateFail();
				JellyServiceLocator.TraceLogManager.WriteEntry("Failed to purchase pirate", "Main");
			}
		}
	}

	private void Awake()
	{
		// Enabled only when a login response exists and the dynamic parameter, fetched with "0" as
		// its fallback, is anything other than "0".
		IsEnabled = LoginResponseContainer.LoginResponse != null && LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_COMPLETED_ISLANDS_ENABLED, "0") != "0";
	}

	private void Start()
	{
		// Set before the early returns, so RanStart is true even when the feature never starts.
		RanStart = true;
		if (!GameManager.Instance.IsInit)
		{
			return;
		}
		if (!IsEnabled)
		{
			return;
		}
		// Listeners learn the lock state before any polling begins; when locked,
		// OnReachedNewIsland unlocks the feature later.
		IsLocked = CheckFeatureLock();
		IslandManager.Instance.OnReachedNewIsland += OnReachedNewIsland;
		if (ChangedLockState != null)
		{
			ChangedLockState(IsLocked);
		}
		if (!IsLocked)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Owning any pirate unlocks at once with LockLevel 0. Otherwise the saved level is kept unless
	/// it is unset (negative) or the server's level is lower, so the stored threshold can only
	/// fall: saved 5 and server 3 store 3. The feature stays locked while the current island level
	/// is at or below it: level 3 with LockLevel 3 is locked, level 4 unlocks.
	/// </summary>
	private bool CheckFeatureLock()
	{
		if (CompletedIslandsDataManager.GetTotalPirateAmount() > 0)
		{
			LockLevel = 0;
			return false;
		}
		int serverLockLevel = LoginResponseContainer.LoginResponse.Variables.completed_island_unlock_level;
		if (SaveManager.SavedCompletedIslandsLockLevel < 0 || serverLockLevel < SaveManager.SavedCompletedIslandsLockLevel)
		{
			SaveManager.SavedCompletedIslandsLockLevel = LockLevel = serverLockLevel;
		}
		else
		{
			LockLevel = SaveManager.SavedCompletedIslandsLockLevel;
		}

		return IslandManager.Instance.PlayerIsland.CurrentLevel <= LockLevel;
	}

	/// <summary>
	/// Runs once even though both Start and OnReachedNewIsland call it. The poll starts immediately
	/// and repeats every second; it is looked up by method name, the same string
	/// PauseContinuousUpdates uses.
	/// </summary>
	private void Initialize()
	{
		if (_isInit)
		{
			return;
		}
		_isInit = true;
		IsLocked = false;
		CkmClient.OnPlayerStateChanged += OnPlayerStateChanged;
		Wheel.Instance.OnFinishSpin += OnFinishSpin;
		SlotMachine.Instance.OnFinishSpin += OnFinishSlotSpin;
		InvokeRepeating("UpdateContinuousData", 0, 1);
	}

	/// <summary>
	/// Unsubscribes from spin events only when their singletons still exist.
	/// </summary>
	protected override void OnDestroy()
	{
		CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;
		if (Wheel.Instance != null)
		{
			Wheel.Instance.OnFinishSpin -= OnFinishSpin;
		}
		if (SlotMachine.Instance != null)
		{
			SlotMachine.Instance.OnFinishSpin -= OnFinishSlotSpin;
		}
		base.OnDestroy();
	}

	private void UpdateContinuousData()
	{
		UpdateGoldData();
		// The guard flag is set only when a listener exists, so a crossing with no subscribers is
		// still announced once one subscribes.
		if (!_didFireClaimThresholdEvent && CanClaim)
		{
			if (GoldPassedClaimThreshold != null)
			{
				_didFireClaimThresholdEvent = true;
				GoldPassedClaimThreshold(true);
			}
		}
		UpdateGoldAmount.SafeInvoke(CurrentGoldAmount);
		UpdateGoldPercentage.SafeInvoke(GoldPercentage);

		// Fires on exact equality with capacity, once until a successful claim resets the flag.
		if (!_didFireReachedMaxGoldEvent && CurrentGoldAmount == _currentGoldCapacity)
		{
			if (ReachedMaxGoldCapacity != null)
			{
				_didFireReachedMaxGoldEvent = true;
				ReachedMaxGoldCapacity();
			}
		}
	}

    public void UpdateGoldData()
    {
        _currentGoldAmount = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
        _currentGoldCapacity = CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();

        // At or below the threshold, listeners get false on every refresh, including each poll and
        // each HasMaxGold read.
        if (!CanClaim)
        {
            if (GoldPassedClaimThreshold != null)
            {
                GoldPassedClaimThreshold(false);
            }
        }
    }

    public void ClaimGold()
	{
		// Drops repeated taps while a claim request is in flight; the callback clears the flag on
		// every outcome.
		if (_waitingForServerResponse)
		{
			return;
		}
		_waitingForServerResponse = true;
		CkmClient.ClaimCompletedIsland(OnClaimedCompletedIsland);
	}

	/// <summary>
	/// Counts islands below the current level that hold fewer than five pirates (a negative count
	/// is skipped) and whose next price is strictly below current cash. Each island is compared
	/// with the full cash on its own: cash 1000 with two islands each costing 600 gives 2.
	/// </summary>
	public int GetAffordablePirateAmount(int currentIslandLevel)
	{
		if (IsLocked)
		{
			return 0;
		}
		int amount = 0;
		for (int i = 1; i < currentIslandLevel; i++)
		{
			int pirateAmount = GetPirateAmount(i);
			if (pirateAmount >= 5 || pirateAmount < 0)
			{
				continue;
			}
			long price = GetNextPiratePrice(i, GetPirateAmount(i) + 1);
			if (price < CkmClient.LatestPlayerImage.Cash)
			{
				amount++;
			}
		}
		return amount;
	}

	private void OnClaimedCompletedIsland(ClaimCompleteIslandsBucketResponse claimCompleteIslandsBucketResponse)
	{
		_waitingForServerResponse = false;
		// Connection failures and invalid responses each show their own popup and raise
		// ClaimGoldFailed without touching the bucket.
		if (claimCompleteIslandsBucketResponse.IsConnectionFailure)
		{
			GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure);
			ClaimGoldFailed.SafeInvoke();
			return;
		}
		if (!claimCompleteIslandsBucketResponse.IsValid)
		{
			GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError);
			ClaimGoldFailed.SafeInvoke();
			return;
		}
		// Stores the server's new bucket amount so the next poll reads it.
		CompletedIslandsDataManager.UpdateServerCashBucketAmount(claimCompleteIslandsBucketResponse.NewBucketAmount);
		AnalyticsManager.LogCashClaim(claimCompleteIslandsBucketResponse.ClaimAmount, this.GetGoldCapacity());
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyCoinsDrop);
		if (ClaimGoldSuccess != null)
		{
			ClaimGoldSuccess(claimCompleteIslandsBucketResponse.ClaimAmount);
		}
		// The one-shot flags are reset only inside this listener check, so without threshold
		// listeners the threshold and max events stay suppressed after a claim.
		if (GoldPassedClaimThreshold != null)
		{
			GoldPassedClaimThreshold(false);
			_didFireClaimThresholdEvent = false;
			_didFireReachedMaxGoldEvent = false;
		}
		try
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Claimed Completed Island Bucket gold: " + claimCompleteIslandsBucketResponse.ClaimAmount, "Main");
		}
		catch(Exception e)
		{
			MideRel.Logs.JellyLog.Log("Error while trying to write a tracelog: " + e.Message, MideRel.Logs.LogLevelType.Error);
		}
	}

	/// <summary>
	/// Cancels the running loop, then restarts the one-second poll after pauseTime seconds, so two
	/// loops never overlap.
	/// </summary>
	public void PauseContinuousUpdates(float pauseTime)
	{
		CancelInvoke("UpdateContinuousData");
		InvokeRepeating("UpdateContinuousData", pauseTime, 1);
	}

	/// <summary>
	/// Publishes the affordable-pirate count to the gameplay event bus; does nothing while the
	/// feature is disabled or locked.
	/// </summary>
	public void UpdateNotifications(int currentIslandLevel)
	{
		if (!IsEnabled || IsLocked)
		{
			return;
		}
		int amount = GetAffordablePirateAmount(currentIslandLevel);

		JellyServiceLocator.GameplayEventBus.ReportAvailableMiningPiratesCountChanged(amount);
	}

	/// <summary>
	/// While the wheel or slot machine spins, the refresh is deferred to the matching finish
	/// handler, which checks the flag recorded here.
	/// </summary>
	private void OnPlayerStateChanged(Player player)
	{
		_needUpdateAfterSpin = JellyServiceLocator.PirateKingsButton.IsSpinning;
		_needUpdateAfterSlotSpin = SlotMachine.Instance.IsSpinning;
		if (!_needUpdateAfterSpin && !_needUpdateAfterSlotSpin)
		{
			UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
		}
	}

	private void OnFinishSlotSpin()
	{
		if (_needUpdateAfterSlotSpin)
		{
			UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
		}
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		if (_needUpdateAfterSpin)
		{
			UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
		}
	}

	/// <summary>
	/// Initializes once the reached level passes LockLevel and then refreshes notifications; lower
	/// levels are ignored.
	/// </summary>
	private void OnReachedNewIsland(int islandLevel)
	{
		if (islandLevel > LockLevel)
		{
			Initialize();
		}
		else
		{
			return;
		}
		UpdateNotifications(islandLevel);
	}

	private void OnClaimBarFinishedLerp()
	{
	}

	/// <summary>
	/// Fetched from the service locator on each access rather than cached.
	/// </summary>
	private CKMClient CkmClient
	{
		get { return JellyServiceLocator.CkmClient; }
	}
}
