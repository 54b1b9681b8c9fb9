using MideRel;
using MideRel.SaveManger;
using PirateKings.Framework.DataTypes;

public class TutorialManager : JellySingleton<TutorialManager, TutorialManager>
{
	public enum TutorialState
	{
		NotInitialized,
		None,
		WaitForAvatarInitialization,
		OpenMyPiratesMenu,
		GotDailyBonus,
		GotMythPiece,
		QuestionMarkPopup,
		FirstSpin,
		BasicGame,
		DamageBuildingIntro,
		BeforeFirstItemBought,
		UnitAttack,
		ReturnToWheel,
		Finished,
		Ended
	}

	private const string STATE_KEY = "TutorialState";
	private const string PLAY_HAND_ANIMATION = "PlayHandAnimation";
	private const float HAND_REPEAT_TIME = 3f;

	private TutorialAssets.HandAnimations _handAnimation;

	public TutorialState CurrentState { get; private set; }

	public bool InTutorial
	{
		get { return CurrentState > TutorialState.None && CurrentState < TutorialState.Ended; }
	}

	public bool FakeMaxSpins
	{
		get { return InTutorial; }
	}

	public bool ShowSpinBarTimer
	{
		get { return !InTutorial; }
	}

	public bool CanFreeSwipe
	{
		get { return !InTutorial; }
	}

	public bool CanSwipeToIsland
	{
		get { return CurrentState >= TutorialState.DamageBuildingIntro; }
	}

	public bool CanSwipeToWheel
	{
		get { return CurrentState >= TutorialState.ReturnToWheel; }
	}

	private static string StateKey
	{
		get { return STATE_KEY + JellyServiceLocator.CkmClient.SecretKey; }
	}

	public override void Init()
	{
	}

	public void Initialize()
	{
		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnFinishSpin;
		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;
		JellyServiceLocator.GameplayEventBus.TutorialGiftClaimed -= OnTutorialGiftClaimed;
		JellyServiceLocator.GameplayEventBus.TutorialGiftClaimed += OnTutorialGiftClaimed;

		if (JellyServiceLocator.CkmClient.LatestPlayerImage.TotalSpins == 0)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.FirstTimeMessage.Show();
		}

		if (LoginResponseContainer.LoginResponse.WheelTutorial == null)
		{
			SetState(TutorialState.Ended);
			return;
		}

		var savedState = (TutorialState)JellySaveManager.Load(StateKey, (int)TutorialState.FirstSpin);
		if (savedState == TutorialState.FirstSpin)
		{
			AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Tutorial_Started, true);
		}
		SetState(savedState);
		CheckTutorialSpinsUsed();
	}

	private void SetState(TutorialState newState)
	{
		TutorialState oldState = CurrentState;
		CurrentState = newState;
		JellySaveManager.SaveInt(StateKey, (int)newState);
		JellyServiceLocator.TraceLogManager.WriteEntry("Tutorial state: " + newState, "Main");
		JellyServiceLocator.GameplayEventBus.ReportTutorialStateChanged(oldState, newState);

		if (newState == TutorialState.Finished)
		{
			JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.TutorialEnd);
		}
	}

	private void CheckTutorialSpinsUsed()
	{
		int spinsCost = JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
		bool outOfSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins < spinsCost;
		if (CurrentState == TutorialState.BasicGame && outOfSpins)
		{
			SetState(TutorialState.Finished);
		}
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		CheckTutorialSpinsUsed();
	}

	private void OnTutorialGiftClaimed()
	{
		if (InTutorial)
		{
			AnalyticsManager.LogTutorialEnded(JellyServiceLocator.CkmClient.LatestPlayerImage.Cash);
			SetState(TutorialState.Ended);
		}
	}

	public void OnRedButtonPress()
	{
		if (CurrentState == TutorialState.FirstSpin)
		{
			SetState(TutorialState.BasicGame);
		}
	}

	public void OnSpinsPopupClosed()
	{
		CheckTutorialSpinsUsed();
	}

	public void OnEnterName(bool isEnterred, bool isSkipped, bool savedDefaultName)
	{
		AnalyticsManager.LogEnterName(GameManager.Instance.PlayerMetadata.Name, isEnterred, isSkipped, savedDefaultName);
		SaveManager.SetIsEnterNameTutorialDone(JellyServiceLocator.CkmClient.SecretKey, true);
	}

	public void OnIslandView()
	{
		LogTutorialEvent(AnalyticsManager.SimpleEventType.Tutorial_View_Island);
	}

	public void OnWheelView()
	{
		LogTutorialEvent(AnalyticsManager.SimpleEventType.Tutorial_First_Time_Return_To_Wheel);
	}

	public void OnShopItemPressed()
	{
		LogTutorialEvent(AnalyticsManager.SimpleEventType.Tutorial_First_Time_In_Shop);
	}

	public void OnBuyRepairItem(string itemSpriteName)
	{
		TraceTutorialStep("bought " + itemSpriteName);
	}

	public void OnStarCollected()
	{
		TraceTutorialStep("star collected");
	}

	private void LogTutorialEvent(AnalyticsManager.SimpleEventType eventType)
	{
		if (InTutorial)
		{
			AnalyticsManager.LogSimpleEvent(eventType, false);
		}
	}

	private void TraceTutorialStep(string step)
	{
		if (InTutorial)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Tutorial " + CurrentState + ": " + step, "Main");
		}
	}

	public void EnableTutorialHandAnimation(TutorialAssets.HandAnimations handAnimation, bool isEnabled, float delay, float repeatTime)
	{
		_handAnimation = handAnimation;
		CancelInvoke(PLAY_HAND_ANIMATION);
		if (isEnabled)
		{
			InvokeRepeating(PLAY_HAND_ANIMATION, delay, repeatTime);
		}
		else
		{
			TutorialAssets.Instance.FadeHand();
		}
	}

	private void PlayHandAnimation()
	{
		TutorialAssets.Instance.PlayHandAnimation(_handAnimation);
	}

	public void OnCloseFirstTimeMessage()
	{
		EnableTutorialHandAnimation(_handAnimation, false, 0f, 0f);
	}

	public void ShowClickLeaderboardAnimation()
	{
		ShowHintInTutorial();
	}

	public void ShowCloseDailyAnimation()
	{
		ShowHintInTutorial();
	}

	private void ShowHintInTutorial()
	{
		if (InTutorial)
		{
			EnableTutorialHandAnimation(TutorialAssets.HandAnimations.PressButtonAnimation, true, 0f, HAND_REPEAT_TIME);
		}
	}

	public void OnCloseLeaderboard()
	{
		EnableTutorialHandAnimation(_handAnimation, false, 0f, 0f);
	}

	public void OnCloseDaily()
	{
		EnableTutorialHandAnimation(_handAnimation, false, 0f, 0f);
	}

	public void DestroySingletone(bool destroyGameObject)
	{
		CancelInvoke(PLAY_HAND_ANIMATION);
		JellyServiceLocator.GameplayEventBus.TutorialGiftClaimed -= OnTutorialGiftClaimed;
		Destroy(destroyGameObject ? (UnityEngine.Object)gameObject : this);
	}
}
