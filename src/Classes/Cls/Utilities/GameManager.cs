/*
 * Holds the logged-in player's core state and runs the game scene after login. Init either loads
 * scene index 1 when there is no login response, or starts the Initialize coroutine. That
 * coroutine copies shields, spins and profile from the login response and then starts the
 * managers, analytics, wheel and island in a fixed order over several frames, raising LoggedIn at
 * the end. After that, server responses reset the spin-claim target and a once-a-second repeating
 * invoke grants regenerated spins. News items replay attacks and steals live, and pausing tracks
 * the time away so a long absence triggers a relogin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GUI.Side_Menu;
using Assets.Scripts.Web_Service;
using Facebook.Unity;
using Fabric.Crashlytics;
using Firebase.Analytics;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings;
using PirateKings.AnalyticsSenders;
using PirateKings.CloudAnalytics.EventTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Attribution;
using PirateKings.Game;
using PirateKings.Managers;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One shared instance held by JellySingleton; the attack news handler reaches it through
/// JellySingletonHolder&lt;GameManager, GameManager&gt;.Instance rather than this.
/// </summary>
public class GameManager : JellySingleton<GameManager, GameManager>
{
	public const float APPSFLYER_LOGIN_PROCESSING_TIMEOUT_SECONDS = 5f;
	public SimplePlayer PlayerMetadata;
	/// <summary>
	/// Local-clock target for the next regenerated spin, kept on a whole second so the countdown
	/// works in whole seconds.
	/// </summary>
	private DateTime _nextSpinReceiveTime;
	[HideInInspector]
	public int Shields;
	[HideInInspector]
	public int _spins;
	[HideInInspector]
	public int Cash;
	private DateTime _pauseTime;
	public bool CanUseCheat;
	public bool StealForcedAfterDisconnection;
	private bool _playerIslandIsReady;
	public readonly ParticleSystem.Particle[] EmptyParticles = new ParticleSystem.Particle[0];
	/// <summary>
	/// Minutes between a pause and the following resume that make OnApplicationPause call Relogin
	/// instead of starting a new analytics session.
	/// </summary>
	public float MinPauseMinutesReconnect = 5f;
	/// <summary>
	/// Seconds between RefreshCashKing invocations; with 600 the refresh fires every ten minutes
	/// unless a steal result restarts the wait.
	/// </summary>
	public float CashKingRefreshTimeSeconds = 600f;

	/// <summary>
	/// Read through the service locator on each access instead of being stored, so it returns
	/// whatever client the locator holds at that moment.
	/// </summary>
	private CKMClient CkmClient { get { return JellyServiceLocator.CkmClient; } }

	/// <summary>
	/// Set partway through Initialize; OnApplicationPause does nothing until it is true.
	/// </summary>
	public bool IsInit { get; private set; }

	/// <summary>
	/// Time left until the next regenerated spin, rewritten once a second by UpdateTimeToSpinClaim;
	/// it stays negative only when no SpinBar instance exists.
	/// </summary>
	public TimeSpan NextSpinTime { get; set; }

	/// <summary>
	/// Filled in Initialize with the N0 format, so 1500 becomes 1,500 under a culture that groups
	/// digits with commas.
	/// </summary>
	public string InviteSpinBonus { get; private set; }

	public string InviteSpinBonusFormatted { get; private set; }

	public int Spins
	{
		get { return _spins; }
		set { _spins = value; }
	}

	public override void Init()
	{
		// Without a login response nothing else can be set up, so scene index 1 is loaded and the
		// rest of Init is skipped.
		if (LoginResponseContainer.LoginResponse == null)
		{
			//No loginResponse
			Application.LoadLevel(1);
			return;
		}
		// Prefs are loaded before Initialize starts because its first frame, through SetLanguage,
		// reads and writes SaveManager values.
		SaveManager.LoadPlayerPrefs();
		StartCoroutine(Initialize(LoginResponseContainer.LoginResponse));
		if (Application.isEditor  || JellyServiceLocator.GameConfig.IsDevelopment)
		{
			CanUseCheat = true;
		}

		FBExtention.SetFastSwitch(false);

		// News already available is handled at once, and the subscription covers later
		// initialisations; removing the handler before adding it keeps a repeated Init from
		// subscribing twice.
		if (JellyServiceLocator.NewsManager.IsInit)
		{
			ProcessNewsCallback();
		}
		JellyServiceLocator.NewsManager.Initialized -= ProcessNewsCallback;
		JellyServiceLocator.NewsManager.Initialized += ProcessNewsCallback;
	}

	private IEnumerator Initialize(LoginResponse loginResponse)
	{
	    // Runs first, so a crash in any step below is reported with the player's key and name.
	    Crashlytics.SetUserIdentifier(loginResponse.Key);
	    Crashlytics.SetUserName(loginResponse.PlayerMetaData.Name);

		LoginTimeAnalyticsStampper.StampLoadingTime();

		JellyServiceLocator.PirateKingsFacebook.SetFriendsScores(JellyServiceLocator.FriendsManager.Friends.ToArray());
		PlayerMetadata = loginResponse.PlayerMetaData;
		Shields = loginResponse.PlayerState.Shields;
		Spins = loginResponse.PlayerState.Spins;
		InviteSpinBonus = loginResponse.Variables.invite_spins_amount_bonus.ToString("N0");
		InviteSpinBonusFormatted = string.Format("+{0}", InviteSpinBonus);
		CompletedIslandsDataManager.Init(loginResponse.CompletedIslandEconomies, loginResponse.CompletedIslandsROIDays, loginResponse.CompletedIslandsData, loginResponse.CurrentBucketCashAmount);
        // Raised before the managers start, so a pause during the frames this coroutine yields
        // already runs the session logic in OnApplicationPause.
        IsInit = true;

		//init Managers
		JellySingletonHolder<ShopManager, ShopManager>.Instance.Initialize();
		JellySingletonHolder<AtlasManager, AtlasManager>.Instance.Initialize();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.LoadProfileSettings();
		JellySingletonHolder<SlotMachine, SlotMachine>.Instance.OnLoggedIn(loginResponse);
		// Each finished spin goes through OnFinishSpin, which logs running out of spins.
		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;

		SetLanguage();

		List<IAnalyticsSender> analyticsSenders = new List<IAnalyticsSender>();
		// The JDP sender is added only when its feature flag is on; the SQS sender is always
		// added, initialised with the presigned tracking URL, with null passed as the fallback
		// when that parameter is absent.
		if(loginResponse.Variables.jdp_featureflag)
		{
			IAnalyticsSender jdpSender = JellyServiceLocator.GetBootstrappedService<IAnalyticsSender>(AnalyticsSenderType.Jdp);
			analyticsSenders.Add(jdpSender);
		}

		string presignedUrl = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.SQS_TRACKING_URL, null);
		IAnalyticsSender sqsSender = JellyServiceLocator.GetBootstrappedService<IAnalyticsSender>(AnalyticsSenderType.Sqs);
		sqsSender.Init(presignedUrl);
		analyticsSenders.Add(sqsSender);
		AnalyticsManager.Init(loginResponse, analyticsSenders);

		DoPlayerAttribution();

		JellySingletonHolder<NewsManager, NewsManager>.Instance.ProcessNews(loginResponse.News);
		AnalyticsManager.LogSession();

		// Yielding a frame here and below spreads setup over several frames, so tutorial setup and
		// the server event bindings happen only on later frames.
		yield return null;

		TutorialManager.Instance.Initialize();

		yield return null;

		//bind to CKMClient events
		CkmClient.OnCompleteConnectionFailure += OnCompleteConnectionFailure;
		CkmClient.OnServerResponse += OnServerResponse;
		CkmClient.OnOutOfSync += OutOfSync;

		JellyServiceLocator.AutoSpinController.SetupController(loginResponse);
		JellyServiceLocator.FastSpinController.SetupController(loginResponse);

		//init wheel
		JellySingletonHolder<IWheel, Wheel>.Instance.AdjustToIsland(loginResponse.Island, JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier, true);

		JellySingletonHolder<IWheel, Wheel>.Instance.SpinBar.Initialize(loginResponse);
		// Cleared before the island starts loading; the completion callback sets it, and
		// WaitForIslandReady polls it before showing the mid-load screen.
		_playerIslandIsReady = false;
		JellySingletonHolder<IslandManager, IslandManager>.Instance.InitializePlayerIsland(loginResponse.Island, () => _playerIslandIsReady = true);
		JellySingletonHolder<IslandManager, IslandManager>.Instance.UpdateShopPrices(loginResponse.IslandShopPrice);

		// Starts the once-a-second spin countdown from the login value.
		UpdateNextSpinClaimTime(loginResponse.NextSpinClaimSeconds);

		// Schedules the first RefreshCashKing run.
		RegisterCKRefresh();

		JellySingletonHolder<AttackMenu, AttackMenu>.Instance.UpdateFriendsList(JellyServiceLocator.FriendsManager.Friends.ToArray(), true);
		JellySingletonHolder<GUIManager, GUIManager>.Instance.InitVisual(loginResponse.PlayerMetaData.Name, loginResponse.PlayerState);

		// Waits for the island shop update to finish before the cash collector notifications,
		// which read PlayerIsland.CurrentLevel, are refreshed.
		yield return StartCoroutine(JellyServiceLocator.IslandShop.UpdateShop(loginResponse.Island));

		JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateNotifications(JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.CurrentLevel);
		JellySingletonHolder<StatisticsManager, StatisticsManager>.Instance.UpdateStatistics(loginResponse.Statistics);

		if (JellySingletonHolder<SpinBar, SpinBar>.Instance != null)
		{
			JellySingletonHolder<IWheel, Wheel>.Instance.SpinBar.Initialize(loginResponse);
		}

		JellyServiceLocator.PowerupManager.ActivatePurchasedPowerUps();

		AnalyticsManager.GetPowerUPs();

		TraceLogPowerupsOnLogIn();

		if (loginResponse.IsConnectedToFacebook)
		{
			AchievementManager.OnFBConnect();
		}

		// LoadDecals is handed StartWaitForIslandReadyCoroutine, which shows the GameMidLoad
		// screen once the player island is ready; app open is reported and LoggedIn raised only
		// after LoadDecals completes.
		yield return StartCoroutine(ExternalDecalManager.LoadDecals(StartWaitForIslandReadyCoroutine));

		JellyServiceLocator.UserTrackingManager.ReportAppOpen();

		if (LoggedIn != null)
		{
			LoggedIn(loginResponse);
		}

		JellyServiceLocator.CloudAnalytics.SendEvent(new GameLoadedEvent());
		// Loading of all islands is started last and is not awaited.
		StartCoroutine(JellyServiceLocator.ResourceManager.LoadAllIslands());
	}

	/// <summary>
	/// Only steal results restart the RefreshCashKing timer, pushing the next refresh a full
	/// interval away.
	/// </summary>
	public void OnReceivedSpinResult(WheelSegmentEconomy resultEconomy)
	{
		if (resultEconomy.EconomyType == WheelEconomyType.Steal)
		{
			RegisterCKRefresh();
		}
	}

	private void DoPlayerAttribution()
	{
		// The attribution signal comes from the pre-login context and is dispatched once per
		// Initialize run.
		SendAttributionDataSignal sendAttributionDataSignal = JellyServiceLocator.PreloginContext.GetInstance<SendAttributionDataSignal>();
		sendAttributionDataSignal.Dispatch();
	}

	private void TraceLogPowerupsOnLogIn()
	{
		IPowerupManager powerupManager = JellyServiceLocator.PowerupManager;
		bool cashPUActive = IsPowerupActive(powerupManager, PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType.CashMultiplier);
		bool minerSpeedPUActive = IsPowerupActive(powerupManager, PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType.MinersSpeed);
		bool spinCapPUActive = IsPowerupActive(powerupManager, PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType.SpinCap);
		bool spinRegenratePUActive = IsPowerupActive(powerupManager, PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType.SpinRegeneration);
		string powerupTraceLogEntry = string.Format("Powerups: CashMultiplier - {0}, MinersSpeed - {1}, SpinCap - {2}, SpinRegenration - {3}",
			cashPUActive, minerSpeedPUActive, spinCapPUActive, spinRegenratePUActive);

		JellyServiceLocator.TraceLogManager.WriteEntry(powerupTraceLogEntry, "Main");
	}

	private static bool IsPowerupActive(IPowerupManager powerupManager, PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType powerupType)
	{
		var powerup = powerupManager.GetPowerUp(powerupType);
		// A powerup the manager does not return counts as inactive.
		return powerup != null && powerup.IsActive;
	}

	private void StartWaitForIslandReadyCoroutine()
	{
		// GameMidLoad is looked up with FindObjectOfType only once the island is ready, so it has
		// to exist in the scene at that moment.
		StartCoroutine(WaitForIslandReady(() => FindObjectOfType<GameMidLoad>().Show()));
	}

	/// <summary>
	/// Polls once per frame with no timeout, so the callback runs only after the island completion
	/// callback has set the flag.
	/// </summary>
	private IEnumerator WaitForIslandReady(Action callback)
	{
		while (!_playerIslandIsReady)
			yield return null;

		callback.SafeInvoke();
	}

	private static void SetLanguage()
	{
		bool featureFlag = LoginResponseContainer.LoginResponse.Variables.localization_enabled;
		// The first-time flag is passed to the language manager and then cleared, so only the
		// first login after it was set passes true.
		bool firstTimesServerLanguage = SaveManager.FirstTimeServerLanguage;
		JellyServiceLocator.LanguageManager.SetDeviceLanguageByFeatureFlag(featureFlag, firstTimesServerLanguage);
		LanguageAtLoginTracelog();
		SaveManager.FirstTimeServerLanguage = false;
	}

	private static void LanguageAtLoginTracelog()
	{
		string tracelogEntry = string.Format("Language switched to: {0}", SaveManager.SavedLanguage);
		JellyServiceLocator.TraceLogManager.WriteEntry(tracelogEntry, "Main");
	}

	private void OutOfSync()
	{
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Raised at the end of Initialize with the login response.
	/// </summary>
	public event Action<LoginResponse> LoggedIn;

	private void OnServerResponse(BaseServerResponse baseServerResponse)
	{
		// Unity's destroyed-object check keeps the handler from touching this object after it is
		// destroyed. A response without a positive spin-claim delay is ignored entirely, including
		// the image storage below.
		if (!this ||
		    !gameObject ||
		    baseServerResponse.NextSpinClaimSeconds <= 0)
		{
			return;
		}

		UpdateNextSpinClaimTime(baseServerResponse.NextSpinClaimSeconds);
		StorePlayerAndIslandImageToPlayerPrefs(baseServerResponse);
	}

	private void StorePlayerAndIslandImageToPlayerPrefs(BaseServerResponse baseServerResponse) {
		SaveManager.StorePlayerImage(baseServerResponse.PlayerState);
		if (baseServerResponse.Island != null) {
			SaveManager.StorePlayerIslandImage(baseServerResponse.Island);
		}
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		// Reads the count from the client's latest player image, not from Spins.
		if (CkmClient.LatestPlayerImage.Spins == 0)
		{
			AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Out_Of_Spins);
		}
	}

	private void RegisterCKRefresh()
	{
		// Cancelling first leaves at most one pending RefreshCashKing, so repeated calls postpone
		// the refresh instead of stacking invokes.
		CancelInvoke("RefreshCashKing");
		Invoke("RefreshCashKing", CashKingRefreshTimeSeconds);
	}

	private void RefreshCashKing()
	{
		// Re-registering first makes the refresh repeat every CashKingRefreshTimeSeconds.
		RegisterCKRefresh();

		if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Steal)
			return;
  }

	//Do not delete even if not being used.
	public void LogOutFacebook()
	{
		JellySingletonHolder<InvitePopup, InvitePopup>.Instance.ClearFriendsListItems();
		JellyServiceLocator.PirateKingsFacebook.Logout(OnFacebookLogout);
	}

	/// <summary>
	/// On failure only an error is logged and the saved Facebook state is left as it was. On
	/// success the session ends, the disconnected state is saved, and scene index 1 loads only if
	/// the main scene is currently loaded.
	/// </summary>
	private void OnFacebookLogout(bool success)
	{
		if (!success)
		{
			Debugger.Log("Fail to logout from facebook", Debugger.LogLevelType.Error);
			return;
		}

		AnalyticsManager.LogEndSession();
		SaveManager.IsConnectedToFacebook = false;
		SaveManager.SaveFacebookLoginState();

		JellyServiceLocator.TraceLogManager.WriteEntry("Facebook logout success", "Main");

		bool isMainSceneCurrentlyLoaded = PirateKingsSceneIndexes.IsMainSceneCurrentlyLoaded();
		if (isMainSceneCurrentlyLoaded)
		{
			JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Show();
			JellyServiceLocator.PirateAvatarsInventory.CancelUnfinishedAssetRequests();
			SceneManager.LoadScene(1);
		}
	}

	private void OnCompleteConnectionFailure()
	{
		if (!this ||
		    !gameObject)
		{
			return;
		}
		JellyServiceLocator.TraceLogManager.WriteEntry("Complete connection failure to game server.", PirateKingsAssetNames.TRACE_LOG_CATEGORY);
		StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.ConnectionFailure, false, 4f));
	}

	/// <summary>
	/// The flag is stored on the public field before the steal transition starts, with
	/// IslandManager.OnReachedSteal passed as the transition callback.
	/// </summary>
	public void BeginStealSequence(bool forcedAfterDisconnection)
	{
		StealForcedAfterDisconnection = forcedAfterDisconnection;

		JellyServiceLocator.TraceLogManager.WriteEntry("Starting steal (after disconnect?    " + forcedAfterDisconnection + ")", PirateKingsAssetNames.TRACE_LOG_CATEGORY);
		StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Steal, TransitionManager.TransitionTrigger.None, JellySingletonHolder<IslandManager, IslandManager>.Instance.OnReachedSteal));
	}

	/// <summary>
	/// Switches the saved connection flags to Facebook, clearing the regular flag, and reloads
	/// scene index 1 with the loading icon and dark background showing.
	/// </summary>
	public void ConnectToFacebook(AnalyticsManager.ExtraData buttonId)
	{
		AnalyticsManager.LogFbConnectEvent(AnalyticsManager.ComplexEventType.FB_Connect_Button_Clicked, buttonId, null);

		JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Show();
		JellyServiceLocator.PirateAvatarsInventory.CancelUnfinishedAssetRequests();
		JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground, 0);
		if (SaveManager.IsConnectedRegular)
			SaveManager.IsConnectedRegular = false;
		SaveManager.IsConnectedToFacebook = true;
		
		Application.LoadLevel(1);
	}

	private void OnFacebookLogin()
	{
		Application.LoadLevel(1);
	}

	public void Relogin()
	{
		Application.LoadLevel(1);
	}

	private void Update()
	{
	}

	private void OnApplicationPause(bool didPause)
	{
		if (!IsInit)
			return;
		// Forces a full garbage collection on every pause and resume once initialised.
		GC.Collect();

		//by the currently defined logic, a single application pause triggers the reportAppPause(false),
		//so to have two of the same events in a row is impossible
		IronsourceJellyProxy.ReportAppPause(didPause);
		IIncentiveManager adsManager = JellyServiceLocator.IncentiveManager;

		if (didPause)
		{
			// The pause moment is kept for measuring the absence on resume; no session end is
			// logged while an incentive video is playing.
			_pauseTime = DateTime.Now;
			if(!adsManager.IsPlayingVideo)
			{
				JellyLog.Log("Game Was paused, logging end session");
				AnalyticsManager.LogEndSession();
			}
		}
		else
		{
			// Example: paused at 10:00 and resumed at 10:07 gives 7 minutes, at least the default
			// 5, so Relogin reloads scene index 1; a 2 minute pause instead logs a new session
			// unless a video is playing.
			TimeSpan timespan = DateTime.Now - _pauseTime;
			GameCenterManager.CheckForRelogin();

			if (timespan.TotalMinutes >= MinPauseMinutesReconnect)
			{
				Relogin();
			}
			else if(!adsManager.IsPlayingVideo)
			{
				JellyLog.Log("Game Was unpaused, logging start session");
				AnalyticsManager.LogSession();
			}
		}
	}

	private void OnApplicationQuit() {
	}

	public void UpdateNextSpinClaimTime(int nextSpinClaimSeconds)
	{
		// Milliseconds are trimmed so the target falls on a whole second: at 10:00:00.250 with
		// 3600 seconds it becomes 11:00:00.000. UpdateTimeToSpinClaim trims now the same way.
		_nextSpinReceiveTime = DateTime.Now.AddSeconds(nextSpinClaimSeconds);
		_nextSpinReceiveTime = _nextSpinReceiveTime.AddMilliseconds(-_nextSpinReceiveTime.Millisecond);

		// Restarting the repeating invoke keeps a single countdown running and updates
		// NextSpinTime right away, then every second.
		CancelInvoke("UpdateTimeToSpinClaim");
		InvokeRepeating("UpdateTimeToSpinClaim", 0.0f, 1.0f);
	}

	private void UpdateTimeToSpinClaim()
	{
		DateTime now = DateTime.Now;
		//remove the remaining milliseconds from the DateTime, because they interfere with the calculation of time
		now = now.AddMilliseconds(-now.Millisecond);

		TimeSpan timeToSpin = _nextSpinReceiveTime - now;
		//the reason why we need 1 more second is... if a player logs in and the _nextSpinReceiveTime should be 1 hour for example,
		//when we calculate the timeToSpin, we will get the 1 hour, but we will also get X amount of milliseconds. After a second passes, we will have
		//1 hour - 1 second - X miliseconds. But due to the fact that we have X miliseconds remaining, the timespan does not update with an hour, but
		//with 1 hour, 59 minutes, 59 seconds and [1000 - X] miliseconds
		//The current solution is to add a second, which is even more precise than what we had before.
		if (timeToSpin.Milliseconds > 0)
			timeToSpin = timeToSpin.Add(new TimeSpan(0, 0, 0, 1, -timeToSpin.Milliseconds));

		// Each pass grants one regeneration step and moves the target NextSpinSeconds later until
		// the time left is no longer negative. Example: 5 seconds overdue with NextSpinSeconds 600
		// leaves 595 seconds after one pass, and a longer gap grants several steps in one call.
		while (timeToSpin.TotalSeconds < 0)
		{
			if (JellySingletonHolder<SpinBar, SpinBar>.Instance != null)
			{
				//if current spins are less than cap, update spins
				if (Spins < JellySingletonHolder<SpinBar, SpinBar>.Instance.MaxSpins)
					Spins += JellySingletonHolder<SpinBar, SpinBar>.Instance.ExtraSpinsAmount;

				// The client's latest image, the spin bar and SpinsChanged listeners get the count
				// on every pass, even when the cap stopped the increase.
				CkmClient.LatestPlayerImage.Spins = Spins;

				JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(Spins);
				if (SpinsChanged != null)
					SpinsChanged(Spins);

				_nextSpinReceiveTime = _nextSpinReceiveTime.AddSeconds(JellySingletonHolder<SpinBar, SpinBar>.Instance.NextSpinSeconds);
				timeToSpin = _nextSpinReceiveTime - now;
			}
			else
				break;
		}

		NextSpinTime = timeToSpin; 
	}

	/// <summary>
	/// Lets code outside MonoBehaviours run coroutines on this object; those coroutines stop when
	/// its GameObject is deactivated or destroyed.
	/// </summary>
	public Coroutine StartCoroutineHelper(IEnumerator coroutine)
	{
		return StartCoroutine(coroutine);
	}
	
	public void StopCoroutineHelper(Coroutine coroutine)
	{
		StopCoroutine(coroutine);
	}

	/// <summary>
	/// Raised with the current count on each regeneration pass in UpdateTimeToSpinClaim.
	/// </summary>
	public event Action<int> SpinsChanged;

	/// <summary>
	/// Walks the array from last to first, applying each item, then writes one trace entry for the
	/// whole batch.
	/// </summary>
	private void OnProcessNewsCallback(INewsItem[] newsItems, int newNewsCount, bool receivedWhilePlaying, double secondsSinceLastReadNews)
	{
		int i = newsItems.Length;
		while (i-- > 0)
		{
			ProcessSingleNewsItem(newsItems[i], receivedWhilePlaying);
		}

		TraceLogProcessedNews(newsItems, receivedWhilePlaying, secondsSinceLastReadNews);
	}

	private void ProcessNewsCallback()
	{
		var newsManager = JellySingletonHolder<NewsManager, NewsManager>.Instance;
		OnProcessNewsCallback(newsManager.SortedNews, newsManager.AmountUnread, newsManager.ReceivedWhilePlaying, newsManager.TimeSinceLastRead);
	}

	private void TraceLogProcessedNews(INewsItem[] newsItems, bool receivedWhilePlaying, double secondsSinceLastReadNews)
	{
		string tracelogEntry = "News:";
		foreach (INewsItem newsItem in newsItems)
		{
			// An item counts as unread when the batch arrived live or the item is newer than the
			// last read: last read 3600 seconds ago and item 120 seconds ago gives Unread.
			bool isNewsNew = receivedWhilePlaying || secondsSinceLastReadNews > newsItem.SecondsAgo;
			string isNewString = "\n\t[" + (isNewsNew ? "Unread" : "Read") + "] ";
			tracelogEntry += isNewString + (newsItem == null ? "<null>" : newsItem.ToString());
		}
		JellyServiceLocator.TraceLogManager.WriteEntry(tracelogEntry, "Main");
	}

	/// <summary>
	/// A shield result decrements Shields and refreshes the counter. Damage or destruction copies
	/// the attacked item from the client's latest island image into the shown island, first closing
	/// the island shop if it is open. Every result then shows a popup that hides after 4 seconds,
	/// plays the attack animation and shakes the camera.
	/// </summary>
	private void ProcessLiveAttackNews(SimplePlayer attacker, AttackNewsData attackData)
	{
		switch (attackData.Result)
		{
			case AttackResult.Shield:
				JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);
				JellySingletonHolder<GameManager, GameManager>.Instance.Shields--;
				JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(JellySingletonHolder<GameManager, GameManager>.Instance.Shields);
				break;
			case AttackResult.DamagedItem:
			case AttackResult.DestroyedItem:
			{
				if (CkmClient.LatestPlayerIslandImage == null)
				{
					JellyLog.Log("Received attack news with no island image!", LogLevelType.Error);
				}
				else
				{

					JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);

					if (JellyServiceLocator.IslandShop.IsOpen)
					{
						JellyServiceLocator.IslandShop.WaitSlideClose();
					}

					// The item's level from the image also chooses its position on the player
					// island.
					var newItem = CkmClient.LatestPlayerIslandImage[attackData.AttackedItem];
					JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland[attackData.AttackedItem].SetItem(newItem, Island.IslandType.MyIsland, JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.GetItemPosition(attackData.AttackedItem, newItem.Level));
				}
				break;
			}
		}
		
		AttackedByActionPopupData data = new AttackedByActionPopupData(attackData, attacker);
		data.AutoHideTimeout = 4.0f;
		JellyServiceLocator.ActionPopupManager.Show(data);

		JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.PlayAttackAnimation(attackData.Result, Vector3.zero, attackData.AttackedItem);
		JellySingletonHolder<CameraShake, CameraShake>.Instance.Shake(0.1f, 0.008f);

		AttackedWhileOnlineTracelog(attacker, attackData);
	}

	private void AttackedWhileOnlineTracelog(SimplePlayer attacker, AttackNewsData attackData)
	{
		bool isFriendVar = JellyServiceLocator.FriendsManager.Friends.Contains(attacker);
		string tracelogEntry = string.Format("Attacked While Online, By: {0}, is friend: {1} , Type: {2}, Item: {3}"
			, attacker.Name, isFriendVar, attackData.Type, attackData.AttackedItem);
		JellyServiceLocator.TraceLogManager.WriteEntry(tracelogEntry, "Main");
	}

	private void ProcessLiveStealNews(SimplePlayer thief, StealNewsData stealData)
	{
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSteal);
		BaseActionPopupData data = new BaseActionPopupData(ActionQueueType.StolenBy, null, thief, stealData.StolenAmount, 0, 4);
		JellyServiceLocator.ActionPopupManager.Show(data);

		//If player is in attack or steal, wait and the update overrides popup value with the correct one
		bool isPlayerInAttackOrSteal = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Attack ||
		                               JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Steal;
		if (!isPlayerInAttackOrSteal)
		{
			//If we reach steal state, update will be done in ck update
			//Otherwise update from the news data
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, true, true);
		}
	}

	private void ProcessSingleLiveNewsItem(INewsItem newsItem)
	{
		// Only attack and steal items have live effects; other types are ignored here.
		switch (newsItem.Type)
		{
			case NewsType.Attack:
				ProcessLiveAttackNews(newsItem.ByWhom, newsItem.AttackData);
				break;
			case NewsType.Steal:
				ProcessLiveStealNews(newsItem.ByWhom, newsItem.StealData);
				break;
		}
	}

	/// <summary>
	/// Live effects run only for items received while playing, but every attack item, live or not,
	/// calls AchievementManager.OnDefend.
	/// </summary>
	private void ProcessSingleNewsItem(INewsItem newsItem, bool receivedWhilePlaying)
	{
		if (receivedWhilePlaying)
		{
			ProcessSingleLiveNewsItem(newsItem);
		}

		switch (newsItem.Type)
		{
			case NewsType.Attack:
				AchievementManager.OnDefend();
				break;
		}
	}
}
