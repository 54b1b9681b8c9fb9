using MideRel;
using PirateKings.Game;
using UnityEngine;
using System;
using System.Collections;
using Easing;
using PirateKings.Framework.Services;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;

namespace PirateKings.Assets.Scripts.Managers
{
	/// <summary>
	/// Manages everyday player's interactions with other players islands
	/// </summary>
	public class OtherPlayerIslandManager : MonoBehaviour
	{
		/// <summary>
		/// The amount that the island will lower and raise between view / attack and wheel states. The value is not bound to any specific unit or an average scale, and is used to lower the island on the Y world axis.
		/// </summary>
		private const float ISLAND_LOWER_AMOUNT = 15f;

		/// <summary>
		/// Triggers when loading an island starts.
		/// </summary>
		public event Action LoadingIslandStarted;

		/// <summary>
		/// Triggers when an island loading has finished.
		/// </summary>
		public event Action LoadingIslandFinished;

		/// <summary>
		/// The ease that will be applied to the island lowering animation, when leavin the attack island view state.
		/// </summary>
		public EaseType IslandLoweringEase = EaseType.EaseInOutQuart;

		/// <summary>
		/// The time that the island lowering will take, in seconds.
		/// </summary>
		public float IslandLoweringTime = 1f;

		/// <summary>
		/// The ease that will be applied to the island raising animation, when returning to the attack island view state.
		/// </summary>
		public EaseType IslandRaisingEase = EaseType.EaseInOutQuart;

		/// <summary>
		/// The time that the island raising will take, in seconds.
		/// </summary>
		public float IslandRaisingTime = 1f;

		/// <summary>
		/// The ease that will be applied to the scaling down of the shallow water.
		/// </summary>
		public EaseType ScaleDownShallowWaterEase = EaseType.EaseInOutQuart;

		/// <summary>
		/// The time that it will take to scale down the shallow water.
		/// </summary>
		public float ScaleDownShallowWaterTime = 1f;

		/// <summary>
		/// The time to wait after the island is risen and before the shallow water starts appearing. In seconds.
		/// </summary>
		public float ScaleUpDelay = 1f;

		/// <summary>
		/// The ease that will be applied to the scaling up of the shallow water.
		/// </summary>
		public EaseType ScaleUpShallowWaterEase = EaseType.EaseInOutQuart;

		/// <summary>
		/// The time that it will take to scale up the shallow water.
		/// </summary>
		public float ScaleUpShallowWaterTime = 1f;

		/// <summary>
		/// The ease that will be applied to the fading away and in.

		/// </summary>
		public EaseType ShallowWaterFadeEase = EaseType.EaseInOutQuart;

		/// <summary>
		/// The time that it will take to fade away and in the shallow water.
		/// </summary>
		public float ShallowWaterFadeTime = 1f;

		/// <summary>
		/// The minimum scale of the shahllow water, when it will not be visible.
		/// </summary>
		public Vector3 ShallowWaterMinScale = Vector3.one;

		/// <summary>
		/// The current player whose island is visible.
		/// </summary>
		public SimplePlayer CurrentPlayer;

		/// <summary>
		/// The minimum alpha value that the shallow water can go down to.
		/// </summary>
		public float MinShallowWaterAlpha;

		/// <summary>
		/// The random island that is used in attack state when a random shallow target is chosen.
		/// </summary>
		public PlayerIsland RandomIsland;

		/// <summary>
		/// Rerentence to the shallow water gameobject that gives the net effect for the island.
		/// </summary>
		private GameObject _islandShallowWater;

		/// <summary>
		/// Contains the original alpha value of the shallow water.
		/// </summary>
		private float _shallowWaterAlpha;

		/// <summary>
		/// Contains a reference for the shallow water color and also contains the original one. The alpha of the color is changed in this script during value tween.
		/// </summary>
		private Color _shallowWaterColor;

		/// <summary>
		/// The max scale of the shallow water.
		/// </summary>
		private Vector3 _shallowWaterMaxScale;

		/// <summary>
		/// The value to tween component that owns the shallow water.
		/// </summary>
		private ValueToTween _shallowWaterValueTween;

		/// <summary>
		/// The response containing the island and other data that will be shoed when view/attack a player island.
		/// </summary>
		private ViewIslandResponse _viewIslandResponse;

		/// <summary>
		/// This holds the original pos of the island when viewing it. Used to animate the island lowering and raising animations.
		/// </summary>
		private Vector3 _originalIslandPosition;

		/// <summary>
		/// Indicates if the island that is loaded is a viewed island
		/// </summary>
		public bool ViewIslandLoaded;

		/// <summary>
		/// Indicates that the transition has reached its final state. And the player has reached the island view screen.
		/// </summary>
		public bool DidReachIslandView;

		/// <summary>
		/// Used to lock the input and not allow players to do anything when showing an island
		/// </summary>
		private InputLockObject _inputLock;

		[Inject]
		// ReSharper disable once UnassignedField.Compiler
		public ICoroutineService CoroutineService { get; set; }

		public int RevengeIndex { get; private set; }

		private CKMClient CkmClient
		{
			get { return JellyServiceLocator.CkmClient; }
		}

		private void Start()
		{
			_islandShallowWater = IslandManager.Instance.AttackIslandShallowWater;
			// The scene scale at Start is used as the full size that the raise restores.
			// ChangeIslandState relies on Start having run.
			_shallowWaterMaxScale = _islandShallowWater.transform.localScale;
			_shallowWaterValueTween = _islandShallowWater.GetComponent<ValueToTween>();
			// The value tween drives the water alpha through UpdateShallowWaterAlpha.
			_shallowWaterValueTween.OnValueChanged = UpdateShallowWaterAlpha;
			// The original tint alpha is cached once here so the raise tween returns to it.
			_shallowWaterColor = _islandShallowWater.GetComponent<Renderer>().material.GetColor("_TintColor");
			_shallowWaterAlpha = _shallowWaterColor.a;
			// Lowering and raising both measure from this position, not from wherever the island
			// currently is.
			_originalIslandPosition = IslandManager.Instance.AttackIsland.InitialPosition;
		}

		/// <summary>
		/// Used by the value tween to alter the alpha of the shallow water and tween up and down.
		/// </summary>
		/// <param name="currentvalue"></param>
		private void UpdateShallowWaterAlpha(float currentvalue)
		{
			// Only the alpha changes. The other channels keep the tint read in Start.
			_shallowWaterColor.a = currentvalue;

			_islandShallowWater.GetComponent<Renderer>().material.SetColor("_TintColor", _shallowWaterColor);
		}

		/// <summary>
		/// This method is public because it is called from game logic. Will include all steps. Start Coroutine that shows an island of a player and animates it to other position. Used for both other players islands, revnges, friend's islands or random islands in attack mode.
		/// </summary>
		/// <param name="toShow">Which player must be shown.</param>
		/// <param name="playerIndex">If this a player from the revenge list, then this will be the index in the revenge. Otherwise not used.</param>
		public void ShowIslandT(SimplePlayer toShow, int playerIndex = -1)
		{
			CoroutineService.StartCoroutine(ShowIsland(toShow, playerIndex));
		}

		//shows the island of the wanted get from the wheel
		private IEnumerator ShowIsland(SimplePlayer toShow, int playerIndex = -1)
		{
			//just in case we call again into show island
			ViewIslandLoaded = DidReachIslandView = false;

			// The index is lowered by one before any use, so a caller passing 3 has 2 sent to the
			// server or handed to ChooseNewTargetCoroutine, and the default -1 becomes -2.
			playerIndex--;

			yield return CoroutineService.StartCoroutine(TopMenu.Instance.CloseContent());

			IslandManager.Instance.AttackIsland.Shield.HideShield();

			// When the player is already viewing an island, the target is switched in place
			// instead of running the transition again.
			if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland)
			{
				CoroutineService.StartCoroutine(ChooseNewTargetCoroutine(toShow, playerIndex));
				yield break;
			}

			LoadingIcon.Instance.Show(TopMenu.Instance.LoadingIconPosition.position, false, TopMenu.Instance.WoodBackground.transform);

			if (LoadingIslandStarted != null)
			{
				LoadingIslandStarted();
			}

			// Any previous lock is released before a new one is taken, so this manager holds at
			// most one lock at a time.
			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
			_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "OtherPlayerIslandManager", "Show Island"));

			//waiting for it to load!! if the load fails, can't travel
			yield return CoroutineService.StartCoroutine(LoadIsland(toShow, playerIndex));

			// On a connection failure or a missing island, the finished event is still raised and
			// input is released, so listeners that saw the start event also see an end.
			if (_viewIslandResponse.IsConnectionFailure || _viewIslandResponse.WantedIsland == null)
			{
				if (LoadingIslandFinished != null)
				{
					LoadingIslandFinished();
				}

				LoadingIcon.Instance.Hide();
				JellyServiceLocator.InputManager.UnlockInput(_inputLock);
				yield break;
			}

			string avatarId = toShow.PirateAvatar;
			if (!string.IsNullOrEmpty(avatarId))
			{
				SetIslandFlagByAvatarId(avatarId);
				JellyServiceLocator.GameplayEventBus.ReportViewIslandSequenceStarted(avatarId);
			}

			// The island is sunk instantly before the transition, so it starts hidden and
			// OnLoadedIslandItems raises it once the items are set.
			CoroutineService.StartCoroutine(ChangeIslandState(true, true));

			AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlyToOtherIsland);

			//load stuff that needs load!

			//well depends on how complex the island is, but now works
			//shows the island - if the data is loaded. If it isnt we get a real failure
			CoroutineService.StartCoroutine(IslandManager.Instance.AttackIsland.SetItems(_viewIslandResponse.WantedIsland, OnLoadedIslandItems));

			Resources.UnloadUnusedAssets(); //lets get some memory here!

			// Rank points from the response are written onto the passed player before it becomes
			// CurrentPlayer.
			toShow.RankPoints = _viewIslandResponse.PlayerRankPoints;
			CurrentPlayer = toShow;

			CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.ViewIsland, Callback: OnReachViewIsland));
		}

		private void SetIslandFlagByAvatarId(string avatarId)
		{
			PirateAvatar visitedAvatar = JellyServiceLocator.PirateAvatarsInventory[avatarId];
			// The flag is set only when the avatar exists in the inventory and its icon data comes
			// back non-null. Otherwise the current flag stays.
			if (visitedAvatar != null)
			{
				visitedAvatar.GetIconsVisualDataAsync((result, pirateAvatarIconsVisualData) =>
				{
					if (pirateAvatarIconsVisualData != null)
					{
						IslandManager.Instance.AttackIsland.SetFlag(pirateAvatarIconsVisualData.PirateFlagTexture);
					}
				});
			}
		}

		public void OnLoadedIslandItems(Island island)
		{
			CoroutineService.StartCoroutine(OnLoadedIslandItemsEnum());
		}

		private IEnumerator OnLoadedIslandItemsEnum()
		{
			//in case it is called after OnReaceh View Island - happens when ther is no init thing to do on the island - like troops water jets etc
			if (DidReachIslandView)
			{
				// The transition has already arrived, so the island is raised with animation and
				// this waits for it before flagging the load.
				yield return CoroutineService.StartCoroutine(ChangeIslandState(false, false));
			}
			else
			{
				// The island is raised instantly because it is still off screen during the
				// transition, so it is in place on arrival.
				CoroutineService.StartCoroutine(ChangeIslandState(false, true));
			}

			// OnReachViewIslandEnum polls this flag. It is set only after the raise has been
			// started.
			ViewIslandLoaded = true;
		}

		private void OnReachViewIsland()
		{
			CoroutineService.StartCoroutine(OnReachViewIslandEnum());
		}

		private IEnumerator OnReachViewIslandEnum()
		{
			DidReachIslandView = true;

			// The view counts as shown only once the transition has arrived and the items are
			// loaded. Whichever finishes last ends this wait.
			while (!ViewIslandLoaded)
			{
				LoadingIcon.Instance.ShowPercent(IslandManager.Instance.AttackIsland.GetIslandLoadProgress());
				yield return new WaitForEndOfFrame();
			}

			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
			_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, "OtherPlayerIslandManager", "OnReachViewIsland"));

			CoroutineService.StartCoroutine(IslandNameView.Instance.Show(CurrentPlayer));

			if (LoadingIslandFinished != null)
			{
				LoadingIslandFinished();
			}

			LoadingIcon.Instance.Hide();
		}

		public void BeginShowIsland(PlayerIsland island)
		{
			Wheel.Instance.SetButtonVisibility(false);

			IslandManager.Instance.AttackIsland.Shield.HideShield();

			Wheel.Instance.SetButtonVisibility(false);
		}

		/// <summary>
		/// Use this to load an island for the wanted player.
		/// </summary>
		/// <param name="toLoad">The player whose island must be loaded.</param>
		/// <param name="playerIndex">In revenge mode this will be the index of the play respective to revenge list.</param>
		/// <param name="isAttack">Indicates if this is a request from attack screen or from other pirates screen.</param>
		/// <returns>IEnumerator - used in corutine.</returns>
		private IEnumerator LoadIsland(SimplePlayer toLoad, int playerIndex = -1, bool isAttack = false)
		{
			_viewIslandResponse = null;

			if (isAttack)
			{
				switch (toLoad.PlayerType)
				{
					case SimplePlayer.SimplePlayerType.Random:
						// A random target makes no server call. The response is set at once from
						// RandomIsland with the player's own rank points.
						_viewIslandResponse = new ViewIslandResponse { WantedIsland = RandomIsland, PlayerRankPoints = toLoad.RankPoints };
						break;

					case SimplePlayer.SimplePlayerType.Friend:
						CkmClient.ViewPlayerIsland(toLoad.SecretKey, OnReceiveViewIsland);
						break;

					case SimplePlayer.SimplePlayerType.Revenge:
						CkmClient.ViewRevengeIsland(playerIndex, OnReceiveViewIsland);
						break;

					default:
						// In attack mode only random, friend and revenge targets are accepted. Any
						// other type throws.
						throw new ArgumentOutOfRangeException();
				}
			}
			else
			{
				if (toLoad.PlayerType == SimplePlayer.SimplePlayerType.News)
				{
					CkmClient.ViewNewsPlayerIsland(playerIndex, OnReceiveViewIsland);
				}
				else if (!string.IsNullOrEmpty(toLoad.SecretKey))
				{
					CkmClient.ViewPlayerIsland(toLoad.SecretKey, OnReceiveViewIsland);
				}
				else
				{
					// A player with no key and no news type gets an empty response. ShowIsland
					// treats its null island as a failure.
					_viewIslandResponse = new ViewIslandResponse();
				}
			}

			while (_viewIslandResponse == null)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		public void ChooseNewTarget(SimplePlayer newTarget, int playerIndex = -1, bool isAttack = false, PlayerIsland newIsland = null)
		{
			CoroutineService.StartCoroutine(ChooseNewTargetCoroutine(newTarget, playerIndex, isAttack, newIsland));
		}

		public IEnumerator ChooseNewTargetCoroutine(SimplePlayer newTarget, int playerIndex = -1, bool isAttack = false, PlayerIsland newIsland = null)
		{
			if (isAttack)
			{
				yield return CoroutineService.StartCoroutine(TopMenu.Instance.CloseContent());
			}

			// Asking for the current player again with no island reloads nothing. Outside attack
			// mode it only reopens the name view if it is closed.
			if ((newIsland == null) && (newTarget == CurrentPlayer))
			{
				if (!IslandNameView.Instance.IsOpen && !isAttack)
				{
					CoroutineService.StartCoroutine(IslandNameView.Instance.Show(newTarget));
				}

				yield break;
			}

			if (isAttack == false)
			{
				//after we got the data part, we can prepare our ui to be more performence wize - but the redraw will happen out of frame!
				//close the name ui if there is some
				IslandNameView.Instance.Hide(hideBackButton: false);
			}
			else
			{
				AttackMenu.Instance.Avatar.gameObject.SetActive(false);
				AttackMenu.Instance.TargetName.gameObject.SetActive(false);
			}

			SimplePlayer oldPlayer = CurrentPlayer;
			CurrentPlayer = newTarget;
			bool isRandom = newTarget.PlayerType == SimplePlayer.SimplePlayerType.Random;

			Island attackIsland = IslandManager.Instance.AttackIsland;

			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
			_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "OtherPlayerIslandManager", "ChooseNewTarget"));

			// This stores the index as received. Through ShowIsland it has already been lowered by
			// one.
			RevengeIndex = playerIndex;

			if (LoadingIslandStarted != null)
			{
				LoadingIslandStarted();
			}

			LoadingIcon.Instance.Show(TopMenu.Instance.LoadingIconPosition.position, false, TopMenu.Instance.WoodBackground.transform);

			if (newIsland == null)
			{
				CoroutineService.StartCoroutine(LoadIsland(newTarget, playerIndex, isAttack));
			}

			string avatarId = newTarget.PirateAvatar;
			if (!string.IsNullOrEmpty(avatarId))
			{
				JellyServiceLocator.GameplayEventBus.ReportSetNewEnemyRequested(avatarId);
			}

			if (isAttack)
			{
				AnalyticsManager.LogAttackViewIsland();

				//update the interface here
				yield return CoroutineService.StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(false));
			}

			yield return CoroutineService.StartCoroutine(ChangeIslandState(true));

			// The wait is skipped when an island was passed in or when a random target is
			// attacked, because neither case needs a server response. LoadIsland clears
			// _viewIslandResponse before it requests, so a response left from an earlier load does
			// not end this loop.
			while ((newIsland == null) && ((isAttack == false) || (isRandom == false)) && (_viewIslandResponse == null))
			{
				yield return new WaitForEndOfFrame();
			}

			if (newIsland == null)
			{
				if (_viewIslandResponse.IsConnectionFailure || _viewIslandResponse.WantedIsland == null)
				{
					// On failure the previous player is restored and Reset raises the island again
					// for that player, still showing the items already set.
					CurrentPlayer = oldPlayer;
					yield return CoroutineService.StartCoroutine(Reset(isAttack, oldPlayer));
					yield break;
				}

				Coroutine setCo = CoroutineService.StartCoroutine(attackIsland.SetItems(_viewIslandResponse.WantedIsland));
				float progress = attackIsland.GetIslandLoadProgress();

				// The loop polls progress until it reaches 1 so the loading icon shows the
				// percentage. The yield on setCo below also waits for SetItems itself to end.
				while (progress < 1)
				{
					progress = attackIsland.GetIslandLoadProgress();
					LoadingIcon.Instance.ShowPercent(progress);
					yield return new WaitForEndOfFrame();
				}

				//should be here to update the rp showing at the switch button
				newTarget.RankPoints = _viewIslandResponse.PlayerRankPoints;
				yield return setCo; //to be safe lets make sure the set corutine finished!
			}
			else
			{
				yield return CoroutineService.StartCoroutine(attackIsland.SetItems(newIsland));
			}

			Resources.UnloadUnusedAssets(); //lets get some memory here!
			yield return CoroutineService.StartCoroutine(Reset(isAttack, newTarget));
		}

		private IEnumerator Reset(bool isAttack, SimplePlayer newTarget)
		{
			// On the failure path this sets the flag from the old player's avatar.
			SetIslandFlagByAvatarId(newTarget.PirateAvatar);

			yield return CoroutineService.StartCoroutine(ChangeIslandState(false));

			if (LoadingIslandFinished != null)
			{
				LoadingIslandFinished();
			}

			LoadingIcon.Instance.Hide();

			if (isAttack)
			{
				AttackMenu.Instance.Avatar.gameObject.SetActive(true);
				AttackMenu.Instance.TargetName.gameObject.SetActive(true);

				AttackManager.Instance.SetNewTarget(newTarget);

				yield return CoroutineService.StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));
			}
			else
			{
				CoroutineService.StartCoroutine(IslandNameView.Instance.Show(newTarget));
			}

			// Reset always ends by releasing the lock taken in ChooseNewTargetCoroutine, on both
			// the success and the failure path.
			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		}

		public IEnumerator ChangeIslandState(bool isSunk, bool isInstant = false)
		{
			Island attackIsland = IslandManager.Instance.AttackIsland;

			if (isSunk)
			{
				if (isInstant)
				{
					// The island sits ISLAND_LOWER_AMOUNT below its original local position, e.g.
					// y 2 becomes -13.
					attackIsland.transform.localPosition = _originalIslandPosition + Vector3.down * ISLAND_LOWER_AMOUNT;
					_islandShallowWater.transform.localScale = ShallowWaterMinScale;
				}
				else
				{
					Vector3JellyTween.Play<MoveTween>(attackIsland.gameObject, _originalIslandPosition + (Vector3.down * ISLAND_LOWER_AMOUNT), IslandLoweringTime, IslandLoweringEase, 0f, true);
					Vector3JellyTween.Play<ScaleTween>(_islandShallowWater, ShallowWaterMinScale, ScaleDownShallowWaterTime, ScaleDownShallowWaterEase, 0f, false);
					_shallowWaterValueTween.Play(_shallowWaterAlpha, MinShallowWaterAlpha, ScaleDownShallowWaterTime, ScaleDownShallowWaterEase);

					AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandDown);

					// Only the lowering time is waited for. The shallow water tweens run on their
					// own times.
					yield return new WaitForSeconds(IslandLoweringTime);
				}
			}
			else
			{
				if (isInstant)
				{
					attackIsland.transform.localPosition = _originalIslandPosition;
					_islandShallowWater.transform.localScale = _shallowWaterMaxScale;
				}
				else
				{
					Vector3JellyTween.Play<MoveTween>(attackIsland.gameObject, _originalIslandPosition, IslandRaisingTime, IslandRaisingEase, 0f, true);
					// The water scale and alpha start after ScaleUpDelay while the island starts
					// rising at once. With the defaults, 1s delay plus 1s scale, the water is
					// still growing for about 1s after this coroutine returns.
					Vector3JellyTween.Play<ScaleTween>(_islandShallowWater, _shallowWaterMaxScale, ScaleUpShallowWaterTime, ScaleUpShallowWaterEase, ScaleUpDelay, false);
					_shallowWaterValueTween.Play(MinShallowWaterAlpha, _shallowWaterAlpha, ScaleDownShallowWaterTime, ScaleUpShallowWaterEase, ScaleUpDelay);

					AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandUp);

					yield return new WaitForSeconds(IslandRaisingTime);
				}
			}
		}

		/// <summary>
		/// This method will be called when a view island request has been sent to the server. The respons object that holds island and other data will be handled here.
		/// </summary>
		/// <param name="viewIslandResponse">The server's response.</param>
		private void OnReceiveViewIsland(ViewIslandResponse viewIslandResponse)
		{
			// A null response is dropped, so LoadIsland keeps waiting until a non-null one
			// arrives.
			if (viewIslandResponse != null)
			{
				_viewIslandResponse = viewIslandResponse;
			}
		}

		public void ReturnToWheel()
		{
			// Outside the island view this does nothing and the input lock is left as it is.
			if (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.ViewIsland)
			{
				return;
			}

			AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlyToOtherIsland);

			CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, Callback: OnReturnedToWheel));
		}

		private void OnReturnedToWheel()
		{
			// The lock is released only after the transition back to the wheel has completed.
			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		}
	}
}
