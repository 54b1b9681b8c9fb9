using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GUI.Side_Menu;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Signals.Gameplay.Islands;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI;
using PirateKings.GUI.Popups;
using PirateKings.GUI.Popups.Base;
using PirateKings.GUI.Side_Menus;
using UnityEngine;

public class GUIManager : JellySingleton<GUIManager, GUIManager>
{
	public event Action<InAppPurchaseResponse> OnSuccessfulIAP;
	public event Action<bool> PurchaseCompletelyHandled;
	public event Action<byte, byte> OnChangedProfileSettings;

	public TopBarCash TopMenuCash;
	public TopRightMenu TopRightMenu;
	public MessagePopup MessagePopup;
	public SimpleTextPopup SimpleTextPopup;
	public IslandMapPopup IslandMapPopup;
	public FirstTimeMessage FirstTimeMessage;
	public readonly CreditsPopup CreditsPopup = new CreditsPopup();
	public GUIFader FinishedIsland;
	public GUIFader FoundCashKing;
	public GUIFader BreakTheLock;
	public FlyingStar FlyingStar;
	public FlyingStar AvatarMenuFlyingStar;
	public ParticleSystem StarWonPS;
	public NavigationButton MapNavButton;
	public Transform MapNavPosition;
	public StealButton[] StealButtons = new StealButton[0];
	public GameObject[] Shields = new GameObject[0];
	public Transform ShieldTargetPosition;
	public float NavigationButtonsShowDelay = 0.3f;

	[SerializeField]
	private NavigationButton _slotNavButton;
	[SerializeField]
	private GameObject _buyTokensButton;
	[SerializeField]
	private GUIFader _finalIslandMessage;
	[SerializeField]
	private FacebookConnect _facebookConnect;
	[SerializeField]
	private PaytablePopup _paytablePopup;
	[SerializeField]
	private NewAvatarPopup _newAvatarPopupPrefab;
	[SerializeField]
	private DuplicateAvatarPopup _duplicateAvatarPopupPrefab;
	[SerializeField]
	private FirstTimeAvatarPopup _firstTimeAvatarPopupPrefab;
	[SerializeField]
	private NextIslandMapPopup _nextIslandPopupPrefab;
	[SerializeField]
	private Transform _nextIslandPopupContainer;

	private readonly Queue<Action> _queuedPopups = new Queue<Action>();

	public bool IsMapNavButtonHidden { get; set; }

	public byte SavedAvatarIndex { get; set; }

	public byte SavedFlagIndex { get; set; }

	private static IMainMenuInteractionInterface MainMenu
	{
		get { return JellyServiceLocator.MainMenuInterface; }
	}

	public override void Init()
	{
		MessagePopup.Initialize();
		for (int i = 0; i < StealButtons.Length; i++)
		{
			StealButtons[i].IslandIndex = (byte)i;
		}
	}

	#region Player visuals

	public void InitVisual(string playerName, Player playerState)
	{
		UpdateCash(playerState.Cash, overrideCheck: true);
		UpdateShields(playerState.Shields, false);
		UpdatePlayerName(playerName);
		UpdateStars();
	}

	public void UpdateCash(long cash, bool isAnimated = false, bool wasStolen = false, bool useSound = false, bool overrideCheck = false, bool skipAnimation = false)
	{
		if (!overrideCheck && cash == TopMenuCash.CurrentCash)
		{
			return;
		}

		TopMenuCash.UpdateCash(cash, isAnimated && !skipAnimation, wasStolen);
		if (useSound)
		{
			AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinCashSmall);
		}
		MainMenu.UpdatePlayerCash(cash);
		JellyServiceLocator.GameplayEventBus.ReportPlayerVisualCashAmountChanged(cash);
	}

	public void UpdateShields(int shields, bool animate = true)
	{
		for (int i = 0; i < Shields.Length; i++)
		{
			Shields[i].SetActive(i < shields);
		}

		if (animate)
		{
			TopRightMenu.Bump();
		}
	}

	public void UpdateSpins(int numberOfSpins, int spinsToAdd)
	{
		JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Spins: {0} ({1:+0;-0;0})", numberOfSpins, spinsToAdd), "Main");
	}

	public void UpdateStars()
	{
		MainMenu.UpdateStarsAmount(JellyServiceLocator.CkmClient.LatestPlayerImage.RankPoints);
	}

	public void UpdatePlayerName(string playerName)
	{
		MainMenu.SetPlayerName(playerName);
	}

	public void LoadProfileSettings()
	{
		SavedAvatarIndex = GameManager.Instance.PlayerMetadata.Avatar;
		SavedFlagIndex = GameManager.Instance.PlayerMetadata.Flag;
	}

	public void UpdateProfile(byte avatarIndex, byte flagIndex, bool isSaved)
	{
		if (isSaved)
		{
			SavedAvatarIndex = GameManager.Instance.PlayerMetadata.Avatar = avatarIndex;
			SavedFlagIndex = GameManager.Instance.PlayerMetadata.Flag = flagIndex;
		}
		OnChangedProfileSettings.SafeInvoke(avatarIndex, flagIndex);
	}

	#endregion

	#region Menus and buttons

	public void ShowSideMenu()
	{
		MainMenu.ShowSideMenuTab();
	}

	public void HideSideMenu(bool hideTobBar = false)
	{
		MainMenu.HideSideMenuTab(true, hideTobBar ? SideMenuType.All : SideMenuType.MainMenu);
	}

	public void ShowTopRightMenu()
	{
		TopRightMenu.gameObject.SetActive(true);
		TopRightMenu.UpdateVisual(true);
		TopRightMenu.ShowBuyBtn();
		JellyServiceLocator.GameplayEventBus.ReportShowTopRightMenu();
	}

	public void HideTopRightMenu(bool hideTobBar = false)
	{
		if (hideTobBar)
		{
			TopRightMenu.gameObject.SetActive(false);
		}
		else
		{
			TopRightMenu.UpdateVisual(false);
		}
	}

	public void ShowBuyTokensButton()
	{
		_buyTokensButton.SetActive(true);
	}

	public void HideBuyTokensButton()
	{
		_buyTokensButton.SetActive(false);
	}

	public void ShowNavigationButtons(bool instantly = true)
	{
		CancelInvoke("ShowNavigationButtonsNow");
		if (instantly)
		{
			ShowNavigationButtonsNow();
		}
		else
		{
			Invoke("ShowNavigationButtonsNow", NavigationButtonsShowDelay);
		}
	}

	private void ShowNavigationButtonsNow()
	{
		_slotNavButton.Show();
		if (!IsMapNavButtonHidden)
		{
			MapNavButton.Show();
		}
	}

	public void HideNavigationButtons()
	{
		CancelInvoke("ShowNavigationButtonsNow");
		_slotNavButton.Hide();
		MapNavButton.Hide();
	}

	public void ShowDailyBonusNavButton()
	{
		_slotNavButton.Show();
	}

	public void ShowPromotionalIcon()
	{
		JellyServiceLocator.GameplayEventBus.ReportPromotinalNavButtonShowRequest();
	}

	public void HidePromotionalIcon()
	{
		JellyServiceLocator.GameplayEventBus.ReportPromotinalNavButtonHideRequest();
	}

	public void ShowFinishIsland()
	{
		StartCoroutine(FinishedIsland.FadeIn());
	}

	public void HideFinishIsland()
	{
		FinishedIsland.FadeOut(null, true);
	}

	public void CompleteIsland()
	{
		var completeIsland = JellyServiceLocator.GetSignal<CompleteIslandSignal>();
		completeIsland.TopRightMenuSlider = TopRightMenu.GetComponent<GUISlider>();
		completeIsland.MapNavButton = MapNavButton;
		completeIsland.SlotNavButton = _slotNavButton;
		completeIsland.NextIslandPopupPrefab = _nextIslandPopupPrefab;
		completeIsland.NextIslandPopupContainer = _nextIslandPopupContainer;
		completeIsland.Dispatch();
	}

	public void ShowFinalIslandMessage()
	{
		StartCoroutine(_finalIslandMessage.FadeIn());
	}

	public IEnumerator FadeInFoundCashKing()
	{
		yield return StartCoroutine(FoundCashKing.FadeIn());
	}

	public void HideFoundCashKing()
	{
		FoundCashKing.FadeOut(null, true);
	}

	public IEnumerator ShowStealButtons()
	{
		foreach (StealButton stealButton in StealButtons)
		{
			StartCoroutine(stealButton.FadeIn());
		}
		yield return new WaitForSeconds(StealButtons.Length > 0 ? StealButtons[0].ShowFadeTime : 0f);
	}

	public IEnumerator HideStealButton(int islandIndex)
	{
		StealButtons[islandIndex].FadeOut(null, true);
		yield return new WaitForSeconds(StealButtons[islandIndex].HideFadeTime);
	}

	public IEnumerator HideStealButtons(int chosenIslandIndex)
	{
		for (int i = 0; i < StealButtons.Length; i++)
		{
			if (i != chosenIslandIndex)
			{
				StealButtons[i].FadeOut(null, true);
			}
		}
		yield return StartCoroutine(HideStealButton(chosenIslandIndex));
	}

	public void PlayStealButtonEffect(int islandIndex)
	{
		StealButtons[islandIndex].PlayEffect();
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealBadgeEffect);
	}

	public void ShowDefenseShield()
	{
		TopRightMenu.Shake();
		UpdateShields(JellyServiceLocator.CkmClient.LatestPlayerImage.Shields, false);
	}

	#endregion

	#region Popups

	public void ShowSimpleTextPopup(SimpleTextPopup.MessageTextType messageType, bool disableInput = false, float showTime = -1f, params object[] parameters)
	{
		StartCoroutine(SimpleTextPopup.Show(messageType, disableInput, showTime, parameters));
	}

	public void ShowPaymentInitiatedMessage()
	{
		ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.PurchaseInitiated, false, 3f);
	}

	public void ShowTreasureChestPopup()
	{
		ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.TreasureChestUnavailable, false, 2f);
	}

	public void ShowIncentiveChestPopup(VideoBonusClaimResponse response)
	{
		JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.FreeChest, new VideoBonusClaimResponseData(response));
	}

	public void ShowMessagePopup(MessagePopup.PopupType popupType, bool disableInput, PopupTrigger trigger = PopupTrigger.None, params object[] parameters)
	{
		if (MessagePopup.IsOpen)
		{
			_queuedPopups.Enqueue(() => ShowMessagePopup(popupType, disableInput, trigger, parameters));
			return;
		}

		StartCoroutine(MessagePopup.Show(popupType, disableInput, trigger, -1f, parameters));
	}

	public void ShowQueuedPopups()
	{
		if (_queuedPopups.Count > 0 && !MessagePopup.IsOpen)
		{
			_queuedPopups.Dequeue()();
		}
		else if (_queuedPopups.Count == 0 && !MessagePopup.IsOpen)
		{
			JellyServiceLocator.PromoService.TriggerPopupsQueue();
		}
	}

	public void ShowOutOfSpins(PopupTrigger trigger)
	{
		ShowMessagePopup(MessagePopup.PopupType.OutOfSpins, false, trigger);
	}

	public void ShowOutOfCash(PopupTrigger trigger)
	{
		ShowMessagePopup(MessagePopup.PopupType.OutOfCash, false, trigger);
	}

	public void ShowOutOfCashTheft(NewsItem theft)
	{
		ShowMessagePopup(MessagePopup.PopupType.OutOfCashTheft, false, PopupTrigger.None, theft);
	}

	public void ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType popupType, PopupTrigger trigger)
	{
		StartCoroutine(_facebookConnect.Show(popupType, trigger));
	}

	public void ShowFacebookConnectedPopup(PopupTrigger trigger)
	{
		ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connected, trigger);
	}

	public void ConnectToFacebook(bool fromConnectPopup, AnalyticsManager.ExtraData extraData)
	{
		JellyServiceLocator.TraceLogManager.WriteEntry("Facebook connect from " + (fromConnectPopup ? "connect popup" : extraData.ToString()), "Main");
		GameManager.Instance.ConnectToFacebook(extraData);
	}

	public void LogOutFacebook()
	{
		GameManager.Instance.LogOutFacebook();
	}

	public void InviteFriends(string source)
	{
		JellyServiceLocator.TraceLogManager.WriteEntry("Invite friends from " + source, "Main");
		StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.NoFriendsInviteBtn));
	}

	public void ShowStatistics()
	{
		JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.Statistics, new GameStatisticsData(JellySingletonHolder<StatisticsManager, StatisticsManager>.Instance.StatisticsData));
	}

	public void OpenPaytable()
	{
		HideBuyTokensButton();
		HideSideMenu();
		HideTopRightMenu();
		HideNavigationButtons();
		StartCoroutine(_paytablePopup.Show(false));
	}

	public void ShowNewAvatarPopup(PirateAvatarReceiveSequenceData data)
	{
		ShowAbstractPopup(_newAvatarPopupPrefab, data);
		JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupOpened();
	}

	public void ShowDuplicateAvatarPopup(PirateAvatarReceiveSequenceData data)
	{
		ShowAbstractPopup(_duplicateAvatarPopupPrefab, data);
		JellyServiceLocator.GameplayEventBus.ReportDuplicateAvatarPopupOpened();
	}

	public void ShowFirstTimeAvatarPopup(FirstTimeAvatarPayload payload)
	{
		ShowAbstractPopup(_firstTimeAvatarPopupPrefab, payload);
	}

	private void ShowAbstractPopup<T>(T prefab, object data) where T : AbstractPopup
	{
		T popup = Instantiate(prefab, transform);
		popup.OnDestroyed += closeBackground => JellyServiceLocator.GameplayEventBus.ReportAbstractPopupDestoryed(typeof(T));
		popup.Show(data);
	}

	#endregion

	#region Store and purchases

	public IEnumerator ShowPremiumStore(InAppType inAppType, AnalyticsManager.ExtraData extraData, string openStoreButton, string promoPopupExtraData)
	{
		JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Open premium store {0} ({1}, {2})", inAppType, extraData, openStoreButton), "Main");
		JellyServiceLocator.GameplayContext.GetInstance<ShowPremiumStoreSignal>().Dispatch(new ShowPremiumStoreSignalData
		{
			InAppType = inAppType,
			ButtonUsedToOpenStore = openStoreButton,
			PromoPopupExtraData = promoPopupExtraData
		});
		yield break;
	}

	public void ShowSpinPremiumStore(string openStoreButton)
	{
		StartCoroutine(ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.BuySpins, openStoreButton, null));
	}

	public void ShowCashPremiumStore(string openStoreButton)
	{
		StartCoroutine(ShowPremiumStore(InAppType.Cash, AnalyticsManager.ExtraData.BuyCash, openStoreButton, null));
	}

	public void BuyOutOfSpinsItem()
	{
		MessagePopup.Close(AnalyticsManager.ExtraData.BuySpins);
		ShowSpinPremiumStore(AnalyticsManager.ExtraData.OutOfSpinsPopup.ToString());
	}

	public void BuyCash()
	{
		ShowCashPremiumStore(AnalyticsManager.ExtraData.BuyCash.ToString());
	}

	public void OnClickedPurchaseTokensButton()
	{
		StartCoroutine(ShowPremiumStore(InAppType.SlotSpins, AnalyticsManager.ExtraData.DailySpinButton, AnalyticsManager.ExtraData.DailySpinButton.ToString(), null));
	}

	public void OnPurchaseResponse(InAppPurchaseResponse response)
	{
		if (response == null || !response.IsValid)
		{
			ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.PurchaseFailure, false, 3f);
			FinalizePurchaseProcess();
			return;
		}

		switch (response.PurchaseType)
		{
			case InAppType.Cash:
				ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.PurchaseCashSuccess, false, 3f, (response.PlayerState.Cash - TopMenuCash.CurrentCash).ToString("N0"));
				UpdateCash(response.PlayerState.Cash, true);
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseCash);
				break;
			case InAppType.Spins:
				ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.PurchaseSpinsSuccess, false, 3f, response.PlayerState.Spins - GameManager.Instance.Spins);
				JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseSpins);
				break;
			default:
				UpdateCash(response.PlayerState.Cash, true);
				JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
				break;
		}

		OnSuccessfulIAP.SafeInvoke(response);
		FinalizePurchaseProcess(true);
	}

	public void FinalizePurchaseProcess(bool success = false)
	{
		JellyServiceLocator.GameplayEventBus.ReportInAppPurchaseComplete(success);
		PurchaseCompletelyHandled.SafeInvoke(success);
	}

	#endregion
}
