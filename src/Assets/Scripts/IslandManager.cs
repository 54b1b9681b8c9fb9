/*
 * Manages the player's home island and the steal round's rival islands. Server island updates
 * arrive through the client event or InitializePlayerIsland. Each update plays or stops the finish
 * fireworks, reports whether any built item is damaged, and then either runs the full island-view
 * path or just refreshes items. A steal round loads the rival islands and waits until both loading
 * and the steal step are done. It then takes a GUI-only input lock, sends the steal request and
 * plays a timed result sequence before returning to the wheel, sharing the picked island index,
 * load counter and input lock handle across these steps. Item prices come from server price tables
 * held in a static field.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using MideRel;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Input;
using PirateKings.Managers.IncentiveManager;

#endregion

public class IslandManager : JellySingleton<IslandManager, IslandManager>
{
	#region Consts

	public const int ITEM_MAX_LEVEL = 5;
	private const int NATURE_BASE_PRICE = 0;
	private const int SHIP_BASE_PRICE = 1;
	private const int ARTIFACT_BASE_PRICE = 5;
	private const int BUILDING_BASE_PRICE = 3;
	private const int ANIMAL_BASE_PRICE = 2;
	private const int BASE_ITEM_PRICE = 50;
	private const float MinMulti = 1.1f;
	private const int CategoryChange = 50;

	#endregion

	#region Members

	/// <summary>
	/// Cash king's cash read just before a steal request is sent; ShowStealResult compares the
	/// stolen amount against it and passes it to analytics.
	/// </summary>
	private long _previousCashKingCash;
	/// <summary>
	/// Counts steal islands whose items finished loading in the current round; SetStealIslands
	/// resets it to zero, and it is compared against three to decide when steal input can appear.
	/// </summary>
	private int _loadedStealIslands;
	/// <summary>
	/// Set once the game flow reaches the steal step; together with the load count it lets
	/// whichever of the two events happens last show the steal input.
	/// </summary>
	private bool _didReachSteal;

	// Islands
	public GameObject StealIslandContainer;
	public GameObject PlayerIslandContainer;
	public GameObject ViewIslandContainer;
	public Island[] StealIslands;
	public Island PlayerIsland;
	public Island AttackIsland;
	public GUIFader StealText;
	public ParticleSystem FinishIslandFireworksParticles;
	public ParticleSystem Waves;
	public Transform Sea;
	public GameObject AttackIslandShallowWater;
	public Debris ItemDebrisPrefab;
	public Vector3 SmokeRotation = new Vector3(-90, 0, 0);
	public float StealTextWebHeight = 6.830179f;

	// Web
	public float WebPlayerIslandWheelX = -9.069756f;
	public float WebPlayerIslandDefaultX = -1.069756f;
	public float WebPlayerIslandMoveTime = 0.9f;
	public Easing.EaseType WebPlayerIslandMoveEase = Easing.EaseType.EaseInOutQuad;

	/// <summary>
	/// Index of the steal island the player picked, set in InitiateSteal after the button effect;
	/// every later step of the result sequence reads it, so it must not change until the result
	/// popup closes.
	/// </summary>
	private int _stealIslandIndex;
	private Vector3 _originalPlayerIslandPos;
	private ValueToTween _seaLevelValueTween;
	private MoveTween _playerIslandViewTween;
	/// <summary>
	/// Static, so the static GetItemPrice can read it; until UpdateShopPrices supplies a non-null
	/// value, every price comes out as zero.
	/// </summary>
	private static Assets.Scripts.Web_Service.ServerObjects.IslandShopPrices _islandShopPrices;
	private bool _isPlayerIslandInWheelView;

	private InputLockObject _inputLock; // to lock user from making moves while looking at steal results

	#endregion

	#region Events

	public event Action<int> OnReachedNewIsland;

	#endregion

	#region Properties

	/// <summary>
	/// True only when the displayed island exists, its level is at least Island.MaxIslandLevel, and
	/// all five items are complete; the null checks run first so the completion check is never
	/// reached without an island.
	/// </summary>
	public bool DidFinishMaxIsland
	{
		get { return this.PlayerIsland != null && this.PlayerIsland.IslandObject != null && this.PlayerIsland.IslandObject.Level >= Island.MaxIslandLevel && this.DidFinishIsland; }
	}

	public bool DidFinishIsland
	{
		get { return CheckIslandCompletion(this.PlayerIsland.IslandObject); }
	}

	/// <summary>
	/// Flag shows only in four tutorial states: None, BasicGame, Ended and ReturnToWheel.
	/// </summary>
	public bool IsPlayerIslandFlagVisible
	{
		get { return TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.None || TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BasicGame || TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.Ended || TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.ReturnToWheel; }
	}

	public bool IsPlayerShallowWaterVisible
	{
		get { return TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.None || TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.BasicGame || TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended || TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.ReturnToWheel; }
	}

	/// <summary>
	/// Keeps the container's current y and z and substitutes the configured x, so only horizontal
	/// placement differs between this and PlayerIslandWheelPos.
	/// </summary>
	public Vector3 PlayerIslandDefaultPos
	{
		get
		{
			Vector3 currPos = PlayerIslandContainer.transform.localPosition;
			return new Vector3(WebPlayerIslandDefaultX, currPos.y, currPos.z);
		}
	}

	public Vector3 PlayerIslandWheelPos
	{
		get
		{
			Vector3 currPos = PlayerIslandContainer.transform.localPosition;
			return new Vector3(WebPlayerIslandWheelX, currPos.y, currPos.z);
		}
	}

	#endregion

	#region Unity overrides

	public override void Init()
	{
	}

	/// <summary>
	/// Does nothing until GameManager reports it is initialised; the sea tween, event hooks and
	/// saved island position exist only after this runs, so SetSeaLevel and OnSeaLevelValueChanged
	/// depend on it.
	/// </summary>
	private void Start()
	{
		if (!GameManager.Instance.IsInit)
		{
			return;
		}

		this._seaLevelValueTween = gameObject.AddComponent<ValueToTween>();
		this._seaLevelValueTween.OnValueChanged += this.OnSeaLevelValueChanged;

		// Player island
		PlayerIsland.SetFlag(GameManager.Instance.PlayerMetadata.Flag);

		DisableStealIslands();
		DisableViewIsland();

		// Removing before adding keeps a single subscription if Start runs more than once.
		CkmClient.OnPlayerIslandChanged -= this.OnPlayerIslandChanged;
		CkmClient.OnPlayerIslandChanged += this.OnPlayerIslandChanged;

		GUIManager.Instance.OnChangedProfileSettings -= this.OnChangedProfileSettings;
		GUIManager.Instance.OnChangedProfileSettings += this.OnChangedProfileSettings;

		for (int i = 0; i < GUIManager.Instance.StealButtons.Length; i++)
		{
			GUIManager.Instance.StealButtons[i].OnButtonPressed += this.OnStealButtonPressed;
		}

		// Saved rest position that OnSeaLevelValueChanged lowers the island from; captured before
		// any sea tween moves it.
		this._originalPlayerIslandPos = this.PlayerIsland.transform.localPosition;

		if (this.PlayerIsland.FlagAnimation != null)
		{
			this.PlayerIsland.InitializeFlag(this.IsPlayerIslandFlagVisible);
		}

		// Shallow water is only set while the tutorial is earlier than FirstSpin; after that it
		// keeps whatever state the scene has.
		if (this.PlayerIsland.ShallowWater != null && TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.FirstSpin)
		{
			this.PlayerIsland.ShallowWater.SetActive(this.IsPlayerShallowWaterVisible);
		}
	}

	/// <summary>
	/// Static and GUI events are unhooked so the destroyed manager stops receiving callbacks;
	/// GUIManager is null-checked because it may be torn down first.
	/// </summary>
	protected override void OnDestroy()
	{
		if (GUIManager.Instance != null)
		{
			GUIManager.Instance.OnChangedProfileSettings -= this.OnChangedProfileSettings;
		}

		CkmClient.OnPlayerIslandChanged -= this.OnPlayerIslandChanged;
		base.OnDestroy();
	}

	#endregion

	#region Public methods

	public void MovePlayerIsland(bool toWheelView)
	{
	}

	/// <summary>
	/// A null argument is ignored, so the last received prices stay in use.
	/// </summary>
	public void UpdateShopPrices(Assets.Scripts.Web_Service.ServerObjects.IslandShopPrices islandShopPrices)
	{
		if (islandShopPrices != null)
		{
			IslandManager._islandShopPrices = islandShopPrices;
		}
	}

	/// <summary>
	/// Runs the same change path as a live update, then, before the DamageBuildingIntro tutorial
	/// step, drops the island out of sight instantly and hides its waves.
	/// </summary>
	public void InitializePlayerIsland(PlayerIsland island, Action endCallback)
	{
		OnPlayerIslandChangedInternal(island, endCallback);

		if (TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.DamageBuildingIntro)
		{
			this.PlayerIsland.SinkIsland(instant: true);
			this.PlayerIsland.HideWaves();
		}
	}

	#endregion

	#region Events

	private void OnChangedProfileSettings(byte avatar, byte flag)
	{
		PlayerIsland.SetFlag(flag);
	}

	#endregion

	/// <summary>
	/// Drives both the sea and the player island down by up to 0.5 units from their rest positions;
	/// e.g. a tween value of 0.5 puts each 0.25 units below rest, and 0 restores them.
	/// </summary>
	private void OnSeaLevelValueChanged(float currentValue)
	{
		Sea.localPosition = Vector3.Lerp(Vector3.zero, Vector3.down * 0.5f, currentValue);
		this.PlayerIsland.transform.localPosition = Vector3.Lerp(_originalPlayerIslandPos, this._originalPlayerIslandPos + Vector3.down * 0.5f, currentValue);
	}

	public void OnPlayerIslandChanged(PlayerIsland playerIsland)
	{
		OnPlayerIslandChangedInternal(playerIsland, null);
	}

	/// <summary>
	/// The `!this` check uses Unity's destroyed-object test, so updates arriving after the manager
	/// is gone are dropped, as are null islands.
	/// </summary>
	private void OnPlayerIslandChangedInternal(PlayerIsland playerIsland, Action endCallback = null)
	{
		if (!this || !this.gameObject || playerIsland == null)
		{
			return;
		}

		// Compared against the currently shown level before anything is replaced: shown level 3
		// and incoming level 4 means the player moved to a new island, which later raises
		// OnReachedNewIsland.
		bool _isFinishingLevel = this.PlayerIsland.CurrentLevel < playerIsland.Level;

		// Fireworks particles and audio play while the incoming island is complete and stop
		// otherwise; the audio is told whether the island view is currently showing.
		if (this.CheckIslandCompletion(playerIsland))
		{
			this.FinishIslandFireworksParticles.Play();
            if (FireworksAudioManager.Instance != null)
                FireworksAudioManager.Instance.Play(TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView);
		}
		else
		{
			if (this.FinishIslandFireworksParticles.isPlaying)
			{
				this.FinishIslandFireworksParticles.Stop();
			}
            if (FireworksAudioManager.Instance != null && FireworksAudioManager.Instance.IsPlaying)
            {
                FireworksAudioManager.Instance.Stop();
            }
		}

		// In the island view the full display path runs, handling shop, finish and name UI;
		// elsewhere only the items are refreshed.
		if (TransitionManager.Instance != null && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
		{
			StartCoroutine(SetPlayerIsland(playerIsland, _isFinishingLevel, endCallback));
		}
		else
		{
			StartCoroutine(UpdatePlayerIsland(playerIsland, endCallback));
		}

		//	figure and report damage state
		bool damaged = false;
		// An item counts as damaged only if it is non-null and has a level above zero, so a
		// damaged unbuilt item does not mark the island; the first match ends the scan.
		foreach(IslandItem item in playerIsland)
		{
			if(item == null || !item.IsDamaged || item.Level == 0)
				continue;
			damaged = true;
			break;
		}
		JellyServiceLocator.GameplayEventBus.ReportIslandHasDamagedIslandState(damaged);

		if (_isFinishingLevel)
		{
			if (this.OnReachedNewIsland != null)
			{
				this.OnReachedNewIsland(playerIsland.Level);
			}
		}
	}

	public IEnumerator UpdatePlayerIsland(PlayerIsland playerIsland, Action endCallback = null)
	{
		yield return StartCoroutine(this.PlayerIsland.SetItems(playerIsland, islandUpdatedCallback: endCallback));
	}

	public IEnumerator SetPlayerIsland(PlayerIsland playerIsland, bool newIsland, Action endCallback = null)
	{
		// The data object is replaced first so the completion check and DidFinishMaxIsland below
		// read the incoming island.
		this.PlayerIsland.IslandObject = playerIsland;

		// Waits for an open shop to slide closed before changing island UI.
		if (JellyServiceLocator.IslandShop.IsOpen)
		{
			yield return JellyServiceLocator.IslandShop.WaitSlideClose();
		}

		if (CheckIslandCompletion(playerIsland))
		{
			//	If finishing the island ensure that IslandView is hidden as soon as possible...
			if (IslandNameView.Instance.IsOpen)
			{
				IslandNameView.Instance.Hide(animate: false);
			}

			if (DidFinishMaxIsland)
			{
				GUIManager.Instance.ShowFinalIslandMessage();
			}
			else
			{
				if (!JellyServiceLocator.IslandShop.IsTabShowing)
					StartCoroutine(JellyServiceLocator.IslandShop.SetIslandShopVisibility(true, false));
			}
		}
		else
		{
			// For a new, unfinished island only the finish message is hidden.
			if (newIsland)
			{
				if (GUIManager.Instance.FinishedIsland.IsVisible)
				{
					GUIManager.Instance.HideFinishIsland();
				}
			}
			else
			{
				//	Stay on the current island's board but refresh it...
				StartCoroutine(UpdatePlayerIsland(playerIsland, endCallback));

				//	Hide the Island Finish message if necessary...
				if (GUIManager.Instance.FinishedIsland.IsVisible)
				{
					GUIManager.Instance.HideFinishIsland();
				}

				//	And ensure the updated Name View shows correctly...
				if (!IslandNameView.Instance.IsOpen)
				{
					StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
				}
			}
		}
	}

	/// <summary>
	/// With no argument the displayed island's data is checked instead. Complete means all five
	/// items at level ITEM_MAX_LEVEL and undamaged; e.g. four items at 5 with the ship at 4 returns
	/// false, as does any item at 5 that is damaged.
	/// </summary>
	public bool CheckIslandCompletion(PlayerIsland island = null)
	{
		if (island != null)
		{
			return island.Animal.Level == ITEM_MAX_LEVEL && !island.Animal.IsDamaged &&
				   island.Artifact.Level == ITEM_MAX_LEVEL && !island.Artifact.IsDamaged &&
				   island.Building.Level == ITEM_MAX_LEVEL && !island.Building.IsDamaged &&
				   island.Nature.Level == ITEM_MAX_LEVEL && !island.Nature.IsDamaged &&
				   island.Ship.Level == ITEM_MAX_LEVEL && !island.Ship.IsDamaged;
		}

		return this.PlayerIsland.IslandObject.Animal.Level == ITEM_MAX_LEVEL && !this.PlayerIsland.IslandObject.Animal.IsDamaged &&
			   this.PlayerIsland.IslandObject.Artifact.Level == ITEM_MAX_LEVEL && !this.PlayerIsland.IslandObject.Artifact.IsDamaged &&
			   this.PlayerIsland.IslandObject.Building.Level == ITEM_MAX_LEVEL && !this.PlayerIsland.IslandObject.Building.IsDamaged &&
			   this.PlayerIsland.IslandObject.Nature.Level == ITEM_MAX_LEVEL && !this.PlayerIsland.IslandObject.Nature.IsDamaged &&
			   this.PlayerIsland.IslandObject.Ship.Level == ITEM_MAX_LEVEL && !this.PlayerIsland.IslandObject.Ship.IsDamaged;
	}

	#region Steal

	/// <summary>
	/// Runs when the steal result popup is hidden; closes the cash king banner with a confetti
	/// effect if it is up, then hides the picked island's avatar and goes back to the wheel.
	/// </summary>
	private void OnHidActionPopup()
	{
		if (GUIManager.Instance.FoundCashKing.IsVisible)
		{
			StartCoroutine(ConfettiEffect.Instance.PlayDiagonalEffect(1.2f));
			GUIManager.Instance.HideFoundCashKing();
		}

		StealIslands[_stealIslandIndex].HideAvatar();

		StartCoroutine(ReturnToWheel());
	}

	/// <summary>
	/// Other steal islands are returned first, then the camera zooms back out from the picked
	/// island; the wait matches the zoom time so the wheel transition starts only after the camera
	/// arrives.
	/// </summary>
	private IEnumerator ReturnToWheel()
	{
		for (int i = 0; i < JellySingleton<IslandManager, IslandManager>.Instance.StealIslands.Length; i++)
		{
			if (i != _stealIslandIndex)
				JellySingleton<IslandManager, IslandManager>.Instance.StealIslands[i].ReturnIsland(false);
		}

		CameraManager.Instance.ZoomEnemyIsland(_stealIslandIndex, true);
		yield return new WaitForSeconds(CameraManager.Instance.GetZoomEnemyIslandTime(_stealIslandIndex));
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealReturnToWheel, false, 0, 1);
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
	}

	/// <summary>
	/// Each island is sunk instantly and starts loading its items, one island per frame; islands is
	/// read by the same index, so it needs at least as many entries as StealIslands. Loading
	/// finishes asynchronously through OnStealIslandItemsLoaded.
	/// </summary>
	public IEnumerator SetStealIslands(PlayerIsland[] islands)
	{
		StealIslandContainer.SetActive(true);
		_loadedStealIslands = 0;
		_didReachSteal = false;

		for (int i = 0; i < StealIslands.Length; i++)
		{
			StealIslands[i].SinkIsland(instant: true);
			StartCoroutine(StealIslands[i].SetItems(islands[i], OnStealIslandItemsLoaded));
			yield return null;
		}
	}

	/// <summary>
	/// Passes true to ReturnIsland while the steal step has not been reached yet. When the third
	/// island loads after the step was reached, this call is the one that shows steal input.
	/// </summary>
	private void OnStealIslandItemsLoaded(Island island)
	{
		++this._loadedStealIslands;
		
		island.ReturnIsland(!this._didReachSteal);
		island.PlayWaterRipples();

		if (this._loadedStealIslands == 3 && this._didReachSteal)
		{
			ShowStealInput();
		}
	}

	/// <summary>
	/// If three islands are already loaded the input appears now; otherwise a loading indicator
	/// runs and the last load callback shows the input.
	/// </summary>
	public void OnReachedSteal()
	{
		_didReachSteal = true;
		if (_loadedStealIslands == 3)
		{
			ShowStealInput();
		}
		else
		{
			StartCoroutine(ShowLoading());
		}
	}

	/// <summary>
	/// Polls every frame until three islands are loaded, showing the resource manager's progress
	/// for the island currently loading.
	/// </summary>
	private IEnumerator ShowLoading()
	{
		LoadingIcon.Instance.Show();

		ResourceManager resourceManager = JellyServiceLocator.ResourceManager;
		while (_loadedStealIslands != 3)
		{
			LoadingIcon.Instance.ShowPercent(resourceManager.GetIslandLoadProgress(resourceManager.CurrentLoadingIsland));

			yield return null;
		}

		LoadingIcon.Instance.Hide();
	}

	/// <summary>
	/// Locks input to GUI only so the steal buttons work but the world does not. The lock handle is
	/// stored so InitiateSteal or StealCallback can release it. The rewarded-video offer appears
	/// only outside the tutorial, below its cap and when videos are available.
	/// </summary>
	private void ShowStealInput()
	{
		StartCoroutine(GUIManager.Instance.ShowStealButtons());
		StartCoroutine(IslandManager.Instance.StealText.FadeIn());
		this._inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, this.name, "ShowStealInput"));

        IIncentiveManager incentiveManager = JellyServiceLocator.IncentiveManager;
        if (!incentiveManager.ReachedStealRVMaxCap && !TutorialManager.Instance.InTutorial && incentiveManager.IsVideosAvailable)
        {
            var data = new BaseActionPopupData(ActionQueueType.RvSteal, null, null, 0L, 0f, 4f);
            JellyServiceLocator.ActionPopupManager.Show(data);
        }
    }

	/// <summary>
	/// Hides any open offer popup before starting the steal so the two don't overlap.
	/// </summary>
	private void OnStealButtonPressed(byte islandIndex)
	{
        JellyServiceLocator.ActionPopupManager.Hide();

		StartCoroutine(this.InitiateSteal(islandIndex));
	}

	/// <summary>
	/// Shows the base amount first; only if the multiplied amount is larger does it wait 0.7s, play
	/// the multiplier effect, wait 1.5s and show the multiplied amount. E.g. 1000 base and 3000
	/// multiplied shows 1000, then 3000 about 2.2s later.
	/// </summary>
	private IEnumerator DisplayStolenIslandCash(StealResponse stealResponse)
	{
		long stolenAmount = this.GetStolenAmount(stealResponse);
		long stolenAmountMultiplied = this.GetStolenAmountMultiplied(stealResponse);
		int multiplier = stealResponse.Multiplier;

		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashBounce, false, 0, 1);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashExplode, false, 0, 1);
		this.StealIslands[this._stealIslandIndex].Cash.Show(stolenAmount);

		if (stolenAmountMultiplied > stolenAmount)
		{
			yield return new WaitForSeconds(0.7f);

			JellyServiceLocator.StealFxManager.PlayMultipliedStealEffect(multiplier);

			yield return new WaitForSeconds(1.5f);

			AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashBounce, false, 0, 1);
			AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashExplode, false, 0, 1);
			this.StealIslands[this._stealIslandIndex].Cash.ShowMultiplied(stolenAmountMultiplied);
		}
	}

	/// <summary>
	/// The GUI-only lock is swapped for a full lock so no input arrives while the request is
	/// outstanding. The index and the cash king's cash are recorded after the one-second button
	/// effect and before the request, so StealCallback and ShowStealResult see the values this
	/// steal started from.
	/// </summary>
	private IEnumerator InitiateSteal(byte islandIndex)
	{
        JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
		this._inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, this.name, "InitiateSteal"));

		StealText.FadeOut(null, true);
		StealCashKingAvatar.Instance.PinToTopMenu();
		TopMenu.Instance.UnpinTop();

		GUIManager.Instance.PlayStealButtonEffect(islandIndex);
		yield return new WaitForSeconds(1f);

		this._stealIslandIndex = islandIndex;
		this._previousCashKingCash = this.CkmClient.LatestPlayerImage.CashKingCash;

		// Friend IDs are sent only when prelogin data allows it; otherwise null is passed.
		string[] friendIds = null;
		var preloginManager = JellyServiceLocator.PreloginManager;
		if (!preloginManager.Data.DontSendFacebookIdsToServer)
		{
			friendIds = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
		}
		this.CkmClient.Steal(islandIndex, friendIds, this.StealCallback);
	}

	/// <summary>
	/// Every failure branch releases the full lock. On a null or failed-connection response, steal
	/// input is shown again, taking a new GUI-only lock, the steal menu is repopulated and the cash
	/// king avatar returns to the top bar. An expired session also clears any modal state.
	/// </summary>
	private void StealCallback(StealResponse stealResponse)
	{
		if (stealResponse == null || stealResponse.IsConnectionFailure)
		{
            JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
            //	Connection failure?
            ShowStealInput();
			//	Repopulate updated islands
			StartCoroutine(StealMenu.Instance.Show());
			//	Bring back cash king
			StealCashKingAvatar.Instance.MoveToTopBar();
		}
		else if(stealResponse.ErrorCode == ErrorCodeType.SessionExpired)
        {
            JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
            JellyServiceLocator.InputManager.ClearModal();
        }
		else if (stealResponse.IsValid == false)
		{
			Debugger.Log("Invalid steal request", Debugger.LogLevelType.Error);
			JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
		}
		else
		{
			// Valid responses are logged and reported with the multiplied total before the result
			// animation starts.
			SimplePlayer stolenPlayer = stealResponse.IslandIdentities[this._stealIslandIndex];
			bool foundCashKing = this._stealIslandIndex == stealResponse.CashKingIndex;
			long totalStolenAmount = this.GetStolenAmountMultiplied(stealResponse);

			JellyServiceLocator.TraceLogManager.WriteEntry("Stole amount:    " + totalStolenAmount + " Found CashKing?     " + foundCashKing + ", Victim name:    " + stolenPlayer.Name + ",    fbid: " + stolenPlayer.FBID + ",   updated cash: " + this.CkmClient.LatestPlayerImage.Cash, "Main");

			AnalyticsManager.AddEarnings(totalStolenAmount, false);
			Assets.Scripts.Managers.OpenGraph.PostIslandSteal(foundCashKing, JellyServiceLocator.PirateKingsFacebook.FirstName, totalStolenAmount, stolenPlayer.Name);

			StartCoroutine(this.ShowStealResult(stealResponse));
		}
	}

	/// <summary>
	/// Plays the result as a timed sequence: hide buttons, reveal the other islands' owners and
	/// cash, sink them, zoom to the picked island, show its cash, then the result popup. Input
	/// stays locked until the popup is about to appear.
	/// </summary>
	public IEnumerator ShowStealResult(StealResponse stealResponse)
	{
		long stolenAmount = this.GetStolenAmountMultiplied(stealResponse);

		yield return this.StartCoroutine(GUIManager.Instance.HideStealButtons(this._stealIslandIndex));

		bool isCashKing = this._stealIslandIndex == stealResponse.CashKingIndex;
		SimplePlayer stolenPlayer = stealResponse.IslandIdentities[this._stealIslandIndex];
		SimplePlayer friendPlayer = JellyServiceLocator.FriendsManager.GetFriendBySecretKey(stolenPlayer.SecretKey);
		var isStolenPlayerFriend = friendPlayer != null;
		LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;

		// Tournament data counts as active only when present and non-empty; if several entries are
		// steal actions, the last one's points are used.
		bool tournamentActive = stealResponse.PlayerState != null && stealResponse.PlayerState.TournamentsData != null && stealResponse.PlayerState.TournamentsData.Length > 0;
		int tournamentPoints = 0;

		if (tournamentActive)
		{
			foreach (TournamentsUpdateData tud in stealResponse.PlayerState.TournamentsData)
			{
				if (tud.DetailedAction == TournamentActionDetalied.StealFromCashKing || tud.DetailedAction == TournamentActionDetalied.StealCash)
				{
					tournamentPoints = tud.EarnedPoints;
				}
			}
		}

		// Island numbers for analytics are reported one-based.
		AnalyticsManager.LogStealEnded(this._stealIslandIndex + 1, this.StealIslands[this._stealIslandIndex].IslandObject.Level,
			isCashKing,
			JellySingleton<GameManager, GameManager>.Instance.StealForcedAfterDisconnection,
			stolenAmount,
			isStolenPlayerFriend, stealResponse.PublicID, this._previousCashKingCash, tournamentPoints, stealResponse.Multiplier);

		for (int i = 0; i < StealIslands.Length; i++)
		{
			if (i != this._stealIslandIndex)
			{
				SimplePlayer player = stealResponse.IslandIdentities[i];
				StealIslands[i].ShowAvatar(player, i == stealResponse.CashKingIndex, true);
				yield return new WaitForSeconds(0.2f);
			}
		}

		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < this.StealIslands.Length; i++)
		{
			if (i != this._stealIslandIndex)
			{
				this.StealIslands[i].Cash.Show(stealResponse.CashAmounts[i]);
				yield return new WaitForSeconds(0.1f);
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashBounce, false, 0, 1);
				yield return new WaitForSeconds(0.1f);
			}
		}

		yield return new WaitForSeconds(1.25f);

		AudioManager.Instance.PlayFX(isCashKing ? AudioManager.SoundFXType.StealRevealCashKing : AudioManager.SoundFXType.StealRevealPlayer, false, 0, 1);
		yield return new WaitForSeconds(0.75f);

		for (int i = 0; i < this.StealIslands.Length; i++)
		{
			if (i != this._stealIslandIndex)
			{
				Island island = this.StealIslands[i];
				island.HideAvatar();
				island.MoveIsland(false);
			}
		}

		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.Transition, false, 0, 1);
		CameraManager.Instance.ZoomEnemyIsland(this._stealIslandIndex, false);
		yield return new WaitForSeconds(CameraManager.Instance.GetZoomEnemyIslandTime(this._stealIslandIndex));

		GUIManager.Instance.ShowTopRightMenu();
		yield return this.DisplayStolenIslandCash(stealResponse);

		this.StealIslands[this._stealIslandIndex].PlayStealAnimation(isCashKing);
		GUIManager.Instance.UpdateCash(this.CkmClient.LatestPlayerImage.Cash, true, false);
		AchievementManager.OnSteal(stolenAmount, isCashKing);
		AchievementManager.OnCashGain(stolenAmount);

		if (isCashKing)
		{
			yield return JellySingleton<GUIManager, GUIManager>.Instance.FadeInFoundCashKing();
		}

		// The popup is placed at the picked island's screen position, shifted by fixed GUI
		// offsets.
		Vector3 popupPos = CameraManager.WorldPointToGUIPoint(StealIslands[this._stealIslandIndex].transform.position);
		popupPos.x += -30.0f;
		popupPos.y += 230.0f;
		popupPos.z = 30;
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FoundCashKing, false, 0, 1);
		this.StealIslands[this._stealIslandIndex].ShowAvatar(stealResponse.IslandIdentities[this._stealIslandIndex], isCashKing, false, popupPos);

        JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
        SimplePlayer actionCashKing = stealResponse.IslandIdentities[this._stealIslandIndex];
		// True when the cash king was hit but the steal paid less than the cash king's cash
		// recorded before the request; e.g. recorded 5000 and stolen 3000 gives true, while stolen
		// 6000 gives false.
		bool isHigherStealAmountbutLesserCashKingEarnings = isCashKing && (stolenAmount < this._previousCashKingCash);
		var stealActionPopupData = new StealActionPopupData(actionCashKing, this.OnHidActionPopup, stolenAmount, isHigherStealAmountbutLesserCashKingEarnings);
		JellyServiceLocator.ActionPopupManager.Show(stealActionPopupData);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Price is the item type's base price grown linearly per level after the first, then rounded
	/// down to a multiple of 100. E.g. base 250 and step 0.3 at level 2: 250 × 1.3 = 325, which
	/// rounds to 300. Without prices it logs an error and returns 0.
	/// </summary>
	public static long GetItemPrice(int islandLevel, IslandItemType type, int itemLevel)
	{
		if (_islandShopPrices == null)
		{
			UnityEngine.Debug.LogError("Island shop prices is null!!");
			return 0;
		}

		// The enum value indexes the server price arrays, so the array order must match
		// IslandItemType.
		var index = (int)type;

		long baseItemPrice = _islandShopPrices.BasePrices[index];
		float priceStep = _islandShopPrices.PriceSteps[index];

		var price = (long)Math.Round(baseItemPrice * (1 + priceStep * (itemLevel - 1)));

		return RoundLong(price);
	}

	/// <summary>
	/// Drops the remainder, so positive values round down: 1234 becomes 1200 and 99 becomes 0.
	/// Negative values move toward zero, e.g. -150 becomes -100.
	/// </summary>
	private static long RoundLong(long value, int roundAmount = 100)
	{
		long remainder = value % roundAmount;

		return value - remainder;
	}

	//==============================
	//  Web support...
	//==============================
	public void SetSeaLevel(bool isLower)
	{
		// Lowering tweens 0 to 1 over one second and raising tweens 1 to 0; OnSeaLevelValueChanged
		// applies each value.
		if (isLower)
		{
			this._seaLevelValueTween.Play(0, 1, 1, Easing.EaseType.EaseInOutSine, 0, false);
		}
		else
		{
			this._seaLevelValueTween.Play(1, 0, 1, Easing.EaseType.EaseInOutSine, 0, false);
		}
	}

	/// <summary>
	/// Textures are cleared before unloading so the released assets are no longer referenced by the
	/// islands and can be freed.
	/// </summary>
	public void DisableStealIslands()
	{
		StealIslandContainer.SetActive(false);

		foreach (Island item in this.StealIslands)
		{
			item.ClearTextures();
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The shield renderer is turned off before the island is deactivated and its textures are
	/// cleared.
	/// </summary>
	public void DisableViewIsland()
	{
		JellySingleton<IslandManager, IslandManager>.Instance.AttackIsland.Shield.ShieldObject.GetComponent<Renderer>().enabled = false;
		AttackIsland.gameObject.SetActive(false);
		AttackIsland.ClearTextures();
	}

	public void ShowGameWorld()
	{
		PlayerIslandContainer.SetActive(true);
		ViewIslandContainer.SetActive(true);
		CameraManager.Instance.gameObject.SetActive(true);
	}
	#endregion

	private long GetStolenAmount(StealResponse stealResponse)
	{
		return stealResponse.StolenAmount;
	}

	/// <summary>
	/// The multiplied amount is used only when the multiplier is above 1; a multiplier of 1 or less
	/// falls back to the base amount.
	/// </summary>
	private long GetStolenAmountMultiplied(StealResponse stealResponse)
	{
        if (stealResponse.Multiplier > 1)
            return stealResponse.StolenAmountMultiplied;

        return stealResponse.StolenAmount;
	}

	private CKMClient CkmClient
	{
		get { return JellyServiceLocator.CkmClient; }
	}
}
