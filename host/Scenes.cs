using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PirateKings.Assets.Scripts.Framework.BootStrapper;
using Assets.Scripts.GUI.Side_Menu;
using PirateKings.Assets.Scripts.Framework.Contexts.Views;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.IslandShop;
using PirateKings.Assets.Scripts.GUI.Popups;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Contexts.Views;
using PirateKings.Framework.GameElements;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Framework.Views.Indicators;
using PirateKings.Framework.Views.Player;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.NavButtons;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Tournaments;
using UnityEditor.Events;
using UnityEngine.Events;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;
using PirateKings.Assets.Scripts.Game.Powerups;
using Smackware.TWeener;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.MainMenu;
using PirateKings.Input;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Debug.AdminPanel.MainScene;
using PirateKings.Debug.AdminPanel.PreloginScene;
using MideRel.Misc;
using PirateKings.World;
using PirateKings.Game.MyPirateAvatar.Controllers;
using PirateKings.GUI.Popups;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.StandIn;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.GUI.Facebook;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Framework.Views.FriendsConnector;
using PirateKings.Framework.Views.Gifting;
using TMPro;

namespace Host
{
	/// <summary>The scenes as Unity would load them: each index builds its root objects, with the references that the
	/// scene files would hold where a job needs them; every other serialized reference gets a blank placeholder.</summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene(0, "Bootstrapper", () => Engine.Build("Bootstrapper", null, typeof(BootstrapperContextView)));
			Engine.RegisterScene(1, "Preloader", BuildPreloader);
			Engine.RegisterScene(2, "GameInterface", BuildGameInterface);
			Engine.RegisterScene(3, "Game", BuildGame);
			Engine.ShownOnDemand.Add(typeof(Popup));
			Engine.ShownOnDemand.Add(typeof(PirateKings.GUI.Popups.Base.AbstractPopup));
			Engine.NeverShared.AddRange(new[] { typeof(GUIFader), typeof(UIButton), typeof(PirateKings.UGUi.ToggleOnOff) });
			Engine.ShownOnDemand.Add(typeof(AbstractActionPopup));
			Engine.ExecutionOrder[typeof(PirateKingWheelView)] = 50;
			Engine.ExecutionOrder[typeof(GameplayContextView)] = 100;
		}

		/// <summary>The game's singletons, each a root object of the game scene.</summary>
		private static readonly Type[] Singletons =
		{
			typeof(AudioManager), typeof(FireworksAudioManager), typeof(CameraManager), typeof(CameraResolutionManager), typeof(CameraShake),
			typeof(TransitionManager), typeof(GameManager), typeof(IslandManager), typeof(IslandAvatars), typeof(IslandCashCollector),
			typeof(IslandWhirlpool), typeof(IslandNameView), typeof(WaterSplash), typeof(Clouds), typeof(ConfettiEffect), typeof(FXManager),
			typeof(Wheel), typeof(WheelAnimationManager), typeof(SpinBar), typeof(SlotMachine), typeof(SlotMachineButton), typeof(DailySpin),
			typeof(AttackManager), typeof(AttackButtons), typeof(CannonAnimations), typeof(CashKingBar), typeof(StealCashKingAvatar),
			typeof(GoldBucket), typeof(CompletedIslandGUIManager), typeof(CompletedIslandsTutorial), typeof(FinishIslandFxObject),
			typeof(FinishIslandTreasure), typeof(PirateBuyAnimation), typeof(TreasureChest), typeof(TreasureChestSequence),
			typeof(ShopManager), typeof(NewsManager), typeof(StatisticsManager), typeof(TutorialManager), typeof(TutorialAssets),
			typeof(GUIManager), typeof(TopMenu), typeof(TopRightMenu), typeof(AttackMenu), typeof(StealMenu), typeof(NewsMenu),
			typeof(SettingsMenu), typeof(Profile), typeof(AvatarFlagSelector), typeof(InvitePopup), typeof(SpinPromotionPopup),
			typeof(TokenCountdown), typeof(LoadingIcon), typeof(DarkBackgrounds), typeof(UguiDarkBackgrounds), typeof(SwipeManager),
			typeof(AtlasManager), typeof(MapPiratePool)
		};

		/// <summary>Scene 3: the game world, its singletons and the gameplay context with the views it binds.</summary>
		private static void BuildGame()
		{
			foreach (string name in new[] { "GameWorldCamera", "GuiCamera", "TkCamera", "FxCamera" })
			{
				GameObject camera = Engine.Build(name, null, name == "TkCamera" ? new[] { typeof(Camera), typeof(tk2dCamera) } : new[] { typeof(Camera) });
				camera.tag = name == "GameWorldCamera" ? "MainCamera" : "Untagged";
			}
			Engine.Build("EventSystem", null, typeof(EventSystem), typeof(CustomInputModule));
			Engine.Build("UI Canvas", null, typeof(Canvas));
			Engine.Build("Spill bubble collider", null, typeof(BoxCollider));
			foreach (Type singleton in Singletons)
				Engine.Build(singleton.Name, null, singleton);
			Islands(Find("IslandManager").GetComponent<IslandManager>());
			AttackAndSteal();
			AvatarPopupPrefabs(Find("GUIManager").GetComponent<GUIManager>());
			MessagePopups(Find("GUIManager").GetComponent<GUIManager>());
			IslandParts(Find("IslandManager").GetComponent<IslandManager>(), Find("GUIManager").GetComponent<GUIManager>());
			GameObject mapPopup = Engine.Build("IslandMapPopup", Find("GUIManager").transform, typeof(IslandMapPopup));
			mapPopup.SetActive(false);
			mapPopup.GetComponent<IslandMapPopup>().IslandMap = Engine.Build("IslandMap", mapPopup.transform, typeof(IslandMap)).GetComponent<IslandMap>();
			IslandMapParts(mapPopup.GetComponent<IslandMapPopup>().IslandMap);
			// The top bar's shield icons: one shows for each shield the player holds.
			Transform shieldDisplay = Engine.Build("ShieldDisplay", Find("TopRightMenu").transform).transform;
			Find("GUIManager").GetComponent<GUIManager>().Shields = Enumerable.Range(1, 3).Select(i => Engine.Build("Shield" + i, shieldDisplay)).ToArray();
			GameObject firstTimeMessage = Engine.Build("FirstTimeMessage", Find("GUIManager").transform, typeof(FirstTimeMessage));
			firstTimeMessage.SetActive(false);
			GameObject slotMachine = Find("SlotMachine");
			Engine.Build("CoinStack", slotMachine.transform, typeof(CoinStacks), typeof(BoxCollider)).GetComponent<CoinStacks>().CoinPrefab = Engine.BuildAsset(() => Coin("CoinPrefab", null));
			GameObject gameplay = Engine.Build("GameplayContext", null, typeof(GameplayContextView), typeof(Canvas));
			gameplay.GetComponent<GameplayContextView>().PowerupSpritesConfig = Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>()
				.Select(type => new PowerUpTypeToSprite { Type = type }).ToArray();
			foreach (Type view in new[] { typeof(MainMenuController), typeof(TopWoodBarView), typeof(PirateKingWheelView), typeof(PirateKingsSpinBetControlsView),
				typeof(Button), typeof(IslandShop), typeof(MainMenuView), typeof(PlayerResourcesStatusBarView) })
				Engine.Build(view.Name, gameplay.transform, view);
			Set(Find("IslandShop").GetComponent<IslandShop>(), "_items", Enum.GetValues(typeof(IslandItemType)).Cast<IslandItemType>()
				.Select(type => Engine.Build(type + "ShopItem", Find("IslandShop").transform, typeof(IslandShopItem)).GetComponent<IslandShopItem>()).ToArray());
			// The spin button's press animation sends the spin (held on, the button spins again as each spin ends); the event comes
			// before the clip's last frame, which the release animation would cut.
			var press = new AnimationClip { name = "ButtonClick", length = 0.3f };
			press.AddEvent(new AnimationEvent { functionName = "OnAnimationButtonPress", time = 0.2f });
			Find("Button").GetComponent<Animation>().AddClip(press, press.name);
			// The auto spin's vignette: a touch on it is a touch on the dark background.
			var backgrounds = Find("UguiDarkBackgrounds").GetComponent<UguiDarkBackgrounds>();
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<UnityEngine.UI.Button>(backgrounds, "_autoSpinVignette", "AutoSpinVignette", false, typeof(Image), typeof(Animator)).onClick, backgrounds.OnBackgroundClicked);
			Set(Find("Wheel").GetComponent<Wheel>(), "_button", Find("Button").GetComponent<Button>());
			Set(Find("Button").GetComponent<Button>(), "_buttonAnimator", Animator(Find("Button"), "Show", "show_button_end", "Hide", "hide_button_end"));
			BetButtons(Find("PirateKingsSpinBetControlsView").transform);
			WheelSegments(Find("PirateKingWheelView").GetComponent<PirateKingWheelView>(), Find("Wheel").GetComponent<Wheel>());
			foreach (Type manager in new[] { typeof(OtherPlayerIslandManager), typeof(PowerupFxManager), typeof(AttackFxManager), typeof(StealFxManager),
				typeof(PremiumStoreFxManager), typeof(TournamentsFxManager) })
				Engine.Build(manager.Name, gameplay.transform, manager);
			Promotions(gameplay);
			PremiumStore(Find("TopWoodBarView").GetComponent<TopWoodBarView>());
			IslandButtons(Find("IslandShop").GetComponent<IslandShop>(), Find("OtherPlayerIslandManager"));
			CompletedIslandsButtons(gameplay);
			DevelopmentObjects();
			MainMenu(gameplay, Find("MainMenuController").GetComponent<MainMenuController>());
			MyPirates(gameplay, Find("MainMenuController").GetComponent<MainMenuController>());
			Friends(gameplay);
			DailySpin(slotMachine.GetComponent<SlotMachine>(), Find("SlotMachineButton").GetComponent<SlotMachineButton>(), gameplay);
			FreeChest(gameplay);
			Progress();
			Quests(gameplay, Find("MainMenuController").GetComponent<MainMenuController>());
			Powerups(gameplay);
		}

		/// <summary>The friends' parts as the scene and prefab files hold them: the side menu's leaderboard, invite, share and name
		/// buttons, the settings page's Facebook buttons and fourth shield setting, the enter-name popup, and the top wood bar's
		/// toggles with its leaderboard, mates and gifts views, and the HUD's gifts and mates indicators (Facebook, name, gifts, mates,
		/// share, leaderboard).</summary>
		private static void Friends(GameObject gameplay)
		{
			var menu = Find("SideMenu").GetComponent<MainMenuSideMenuButtonHandlers>();
			Click(menu, "LeaderboardsButton", menu.OnLeaderboardsButtonClick);
			Click(menu, "InviteFriendsButton", menu.OnInviteFriendsButtonClick);
			Click(menu, "ShareGameButton", menu.OnShareGameClick);

			var namePopup = Part<EnterPirateNamePopup>(Find("GUIManager").GetComponent<GUIManager>(), null, "EnterPirateNamePopup", false);
			Click(menu, "EditNameButton", namePopup.Show);
			var enterName = Part<EnterPirateName>(namePopup, "_enterPirateName", "EnterPirateName", true, typeof(RectTransform));
			Input(enterName, "_inputField", "NameInput");
			namePopup.SaveBtn = Click(namePopup, "SaveNameButton", namePopup.SaveButtonClicked);
			namePopup.DisabledSaveBtn = Engine.Build("DisabledSaveNameButton", namePopup.transform);
			Click(namePopup, "SkipNameButton", namePopup.SkipButtonClicked);

			var settings = Find("SettingsPage").GetComponent<MainMenuSettingsPage>();
			Click(Part<RectTransform>(settings, "_fbDisconnectedContainer", "FacebookDisconnected", false), "ConnectFacebookButton", settings.ConnectToFacebook);
			var connected = Part<RectTransform>(settings, "_fbConnectedContainer", "FacebookConnected", false);
			Set(settings, "_disconnectButton", Click(connected, "DisconnectFacebookButton", settings.OnDisconnectButtonClick));
			var autoSpin = Part<PirateKings.Game.AutoSpin.AutoSpinGuiController>(settings, null, "AutoSpinSetting", true);
			var autoSpinToggle = Part<PirateKings.UGUi.ToggleOnOff>(autoSpin, "_autoSpinToggleButton", "AutoSpinToggle", true, typeof(Toggle), typeof(CanvasGroup));
			Set(autoSpinToggle, "_toggle", autoSpinToggle.GetComponent<Toggle>());
			Set(autoSpinToggle, "_canvasGroup", autoSpinToggle.GetComponent<CanvasGroup>());
			UnityEditor.Events.UnityEventTools.AddPersistentListener(autoSpinToggle.GetComponent<Toggle>().onValueChanged, autoSpin.OnSwitchToggle);
			var fourthShield = Part<SendFourthShieldGuiController>(settings, null, "FourthShieldSetting", true);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<Toggle>(fourthShield, "_toggle", "FourthShieldToggle", true).onValueChanged, fourthShield.OnSwitchToggle);

			var woodBar = Find("TopWoodBarView").GetComponent<TopWoodBarView>();
			var toggles = Engine.Build("WoodBarButtons", woodBar.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
			foreach (string side in new[] { "Left", "Right" })
			{
				// A click on the toggle (after it switched) tells the view; the code's own switches of the toggles do not.
				Toggle toggle = Part<Toggle>(toggles, null, "WoodBar" + side + "Button", true, typeof(UnityEngine.UI.Button));
				Set(woodBar, "_" + side.ToLowerInvariant() + "Button", toggle);
				Set(toggle, "_group", toggles);
				UnityEditor.Events.UnityEventTools.AddPersistentListener(toggle.GetComponent<UnityEngine.UI.Button>().onClick, woodBar.OnTopWoodBarButtonClick);
			}
			Click(woodBar, "WoodBarRibbonButton", woodBar.OnRibbonClicked);
			Set(woodBar, "_ribbonIconSettings", Enum.GetValues(typeof(TopWoodBarRibbonState)).Cast<TopWoodBarRibbonState>()
				.Select(state => new TopWoodBarRibbonIconSetting { RibbonState = state }).ToArray());

			var leaderboard = Part<LeaderboardView>(woodBar, "_leaderboardPrefab", "Leaderboard", false, typeof(Animator));
			Part<TextMeshProUGUI>(leaderboard, "_title", "LeaderboardTitle", true);
			var items = Part<LeaderboardItemList>(leaderboard, "_itemList", "LeaderboardItems", true);
			var item = Asset("LeaderboardItem", go => Click(go.AddComponent<LeaderBoardItem>(), "LeaderboardItemButton", go.GetComponent<LeaderBoardItem>().OnItemClicked), typeof(RectTransform));
			Set(items, "_listItemPrefab", item);
			foreach (string overlay in new[] { "_topOverlay", "_bottomOverlay" })
				Engine.Build("LeaderboardItem", Part<RectTransform>(items, overlay, overlay, true).transform, typeof(RectTransform), typeof(LeaderBoardItem));
			foreach (LeaderBoardItem each in items.GetComponentsInChildren<LeaderBoardItem>(true).Append(item.GetComponent<LeaderBoardItem>()))
				Set(each, "_trophyTextures", new Sprite[3]);
			AddMaties(leaderboard);

			// The HUD's gifts and mates indicators (their prefabs), each in its own place: the gameplay context mediates them (its
			// top wood bar opens their views); an indicator whose feature is off has its place switched off.
			var indicators = Engine.Build("GameIndicators", gameplay.transform, typeof(GameIndicatorsView)).GetComponent<GameIndicatorsView>();
			foreach (string place in new[] { "First", "Second", "Third" })
				Part<RectTransform>(indicators, "_" + place.ToLower() + "IconPlaceholder", place + "IconPlaceholder", true);
			Set(indicators, "_giftingIndicatorPrefab", Asset("GiftingIndicator", go => Click(go.AddComponent<GiftingIndicatorView>(), "GiftsButton", go.GetComponent<GiftingIndicatorView>().HandleIndicatorClicked), typeof(RectTransform)));
			Set(indicators, "_friendsConnectorIndicatorPrefab", Asset("FriendsConnectorIndicator", go => Click(go.AddComponent<FriendsConnectorIndicatorView>(), "MatesButton", go.GetComponent<FriendsConnectorIndicatorView>().HandleIndicatorClicked), typeof(RectTransform)));

			var friendsConnect = Part<FriendsConnectView>(woodBar, "_friendsConnectPrefab", "FriendsConnect", false);
			var myMaties = Part<MyMatiesView>(friendsConnect, "_myMatiesPrefab", "MyMaties", false, typeof(Animator));
			Click(myMaties, "AddNewMateButton", myMaties.OnAddNewBtn);
			// The search field: each change of its text filters the mates by name.
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Input(myMaties, "_inputField", "SearchMatesInput").onValueChanged, myMaties.OnSearchFriendsTextChange);
			var myMatiesList = Part<MyMatiesListView>(myMaties, "_myMatiesListView", "MyMatiesList", true);
			// The list is what the view switches off when the last mate is removed.
			Set(myMaties, "_friendsListGameObject", myMatiesList.gameObject);
			Rows(myMatiesList, typeof(MyMatiesListRowView), typeof(MyMatiesListItemView), row =>
			{
				Part<TextMeshProUGUI>(row, "_playerNameText", "MateName", true);
				Click(row, "RemoveMateButton", ((MyMatiesListItemView)row).OnDeleteBtn);
			});
			var requests = Part<MatiesRequestsView>(friendsConnect, "_matiesRequestsPrefab", "MatiesRequests", false, typeof(Animator));
			Click(requests, "InviteMoreButton", requests.OnInviteMoreBtn);
			Rows(Part<MatiesRequestsListView>(requests, "_requestsListView", "MatiesRequestsList", true), typeof(MatiesRequestsListRowView), typeof(MatiesRequestListItemView), row =>
			{
				var request = (MatiesRequestListItemView)row;
				Part<TextMeshProUGUI>(request, "_playerNameText", "RequestName", true);
				var answers = Part<RectTransform>(request, "_answerButtons", "AnswerButtons", true);
				Click(answers, "AyeButton", request.OnAyeBtn);
				Click(answers, "NayButton", request.OnNayBtn);
			});

			var gifts = Part<GiftsView>(woodBar, "_giftsPrefab", "Gifts", false);
			var send = Part<SendGiftsView>(gifts, "_sendGiftsPrefab", "SendGifts", false, typeof(Animator));
			var boxes = Enumerable.Range(0, 3).Select(i => Click(send, "GiftBox" + (i + 1), send.GoToSelectFriendsView, i)).ToArray();
			Set(send, "_giftBoxImages", boxes.Select(box => box.GetComponent<Image>()).ToArray());
			Set(send, "_giftBoxAnimators", boxes.Select(box => box.AddComponent<Animator>()).ToArray());
			Set(send, "_giftBoxTitles", boxes.Select(box => Part<TextMeshProUGUI>(box.transform, null, "Title", true)).ToArray());
			Set(send, "_giftBoxDescriptions", boxes.Select(box => Part<TextMeshProUGUI>(box.transform, null, "Description", true)).ToArray());
			Set(send, "_loadingIcons", boxes.Select(box => Engine.Build("Loading", box.transform)).ToArray());
			Rows(Part<GiftFriendsList>(send, "_friendsListView", "GiftFriends", true), typeof(GiftFriendsListItemRowView), typeof(GiftFriendsListItemView), row =>
			{
				Part<Text>(row, "_friendName", "GiftFriendName", true);
				Click(row, "SelectFriendButton", ((GiftFriendsListItemView)row).SetChecked);
			});
			Set(send, "_selectAllButton", Click(send, "SelectAllButton", send.OnSelectAllButtonClick).GetComponent<UnityEngine.UI.Button>());
			Set(send, "_selectNoneButton", Click(send, "SelectNoneButton", send.OnSelectNoneButtonClick).GetComponent<UnityEngine.UI.Button>());
			Set(send, "_sendButton", Click(send, "SendGiftsButton", send.OnSendGiftsButtonClick).GetComponent<UnityEngine.UI.Button>());
			AddMaties(send);
			var claim = Part<ClaimGiftsView>(gifts, "_collectGiftsPrefab", "ClaimGifts", false, typeof(Animator));
			Set(claim, "_giftForClaimItemPrefab", Asset("GiftForClaim", go =>
			{
				var gift = go.AddComponent<GiftForClaimView>();
				Part<TextMeshProUGUI>(gift, "_amountText", "GiftAmount", true);
				Click(gift, "ClaimGiftButton", gift.ClaimButtonClicked);
			}, typeof(RectTransform)));
		}

		/// <summary>Scene 2's friends parts: the fourth shield tab.</summary>
		private static void FriendsInterface()
		{
			var tab = Engine.Build("SendFourthShieldTab", null, typeof(SendFourthShieldTabView), typeof(Animator)).GetComponent<SendFourthShieldTabView>();
			Set(tab, "_button", Click(tab, "SendShieldTabButton", tab.OnButtonClick).GetComponent<UnityEngine.UI.Button>());
			GameObject background = Click(tab, "ShieldTabBackground", tab.OnBackgroundClick);
			background.SetActive(false);
			Set(tab, "_backgroundClickHandler", background);
		}

		/// <summary>The add-mates part of a view with no mates: its button, and the Facebook no-friends message with its invite.</summary>
		private static void AddMaties(Component owner)
		{
			var addMaties = Part<AddMatiesView>(owner, "_addMatiesPrefab", "AddMaties", false);
			Click(addMaties, "AddMatiesButton", addMaties.AddMatiesButtonClicked);
			var noFriends = Part<FacebookNoFriends>(addMaties, null, "FacebookNoFriends", true);
			Click(noFriends, "InviteFacebookFriendsButton", noFriends.InviteFriends);
		}

		/// <summary>A virtual list's row prefab, holding one item view with its parts.</summary>
		private static void Rows(Component list, Type row, Type item, Action<Component> parts)
		{
			Set(list, "_rowPrefab", Asset(row.Name, go =>
			{
				Component view = Engine.Build(item.Name, go.transform, item).GetComponent(item);
				parts(view);
				((System.Collections.IList)Field(row, "_itemViews").GetValue(go.GetComponent(row))).Add(view);
			}, row).GetComponent(row));
		}

		/// <summary>An input field with the text that shows what is typed.</summary>
		private static InputField Input(Component owner, string field, string name)
		{
			var input = Part<InputField>(owner, field, name, true, typeof(Image));
			Set(input, "_textComponent", Part<Text>(input, null, "Text", true));
			return input;
		}

		/// <summary>A prefab asset with its components, its parts and their placeholders, active as the prefab file holds it.</summary>
		private static GameObject Asset(string name, Action<GameObject> parts, params Type[] components)
		{
			return Engine.BuildAsset(() =>
			{
				GameObject go = Engine.Build(name, null, components);
				parts(go);
				return Engine.Activate(go);
			});
		}

		/// <summary>The game's development and check objects: the admin panels, the day and night they test, the speed hack check
		/// and, in an automation build, the testing automation connector.</summary>
		private static void DevelopmentObjects()
		{
			Engine.Build("SpeedHackDetection", null, typeof(SpeedHackDetection));
			GameObject dayNight = Engine.Build("DayNightManager", null, typeof(DayNightManager));
			var ground = Engine.Build("Ground", dayNight.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
			ground.sharedMaterial = new Material((Shader)null) { name = "Ground" };
			Set(dayNight.GetComponent<DayNightManager>(), "_ambientRenderers", new System.Collections.Generic.List<Renderer> { ground });
			if (MideRel.Configuration.Data.ConfigurationSettings.Instance.Data.GetConfigurable<MideRel.Configuration.BuiltIn.BuildConfiguration>().IsAutomation)
				Engine.Build("TestingAutomation", null, typeof(PKTestingAutomationConnector));
			Transform panels = AdminPanel();
			var main = Engine.Build("MainAdminPanel", panels, typeof(MainAdminPanel)).GetComponent<MainAdminPanel>();
			Transform mainButtons = OpenedBy(main, "MainAdminButton");
			Set(main, "_secretKeyInputField", Engine.Build("SecretKey", mainButtons, typeof(UnityEngine.UI.InputField)).GetComponent<UnityEngine.UI.InputField>());
			foreach (MethodInfo method in typeof(MainAdminPanel).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.GetParameters().Length == 0))
				AdminButton(method.Name, mainButtons, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), main, method));
			var dayNightPanel = Engine.Build("DayNightDebugPanel", panels, typeof(DayNightDebugPanel)).GetComponent<DayNightDebugPanel>();
			Set(dayNightPanel, "_sliderTextValueText", Engine.Build("TestHour", dayNightPanel.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
			var hour = Engine.Build("TestHourSlider", dayNightPanel.transform, typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>();
			hour.maxValue = 24f;
			hour.value = 21f;
			AdminButton("TestOn", dayNightPanel.transform, () => dayNightPanel.SetTestState(true));
			AdminButton("TestOff", dayNightPanel.transform, () => dayNightPanel.SetTestState(false));
			AdminButton("SetTestHour", dayNightPanel.transform, () => dayNightPanel.SetTestHour(hour));
			var systemInfo = Engine.Build("SystemInfoDebugPanel", panels, typeof(SystemInfoDebugPanel)).GetComponent<SystemInfoDebugPanel>();
			Set(systemInfo, "_systemInfoText", Engine.Build("SystemInfo", systemInfo.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
		}

		/// <summary>The development build's admin panel: the master controller shows the server's address, and its Debug button
		/// opens the panels of the scene, which go under the returned transform.</summary>
		private static Transform AdminPanel()
		{
			var master = Engine.Build("AdminPanel", null, typeof(Canvas), typeof(MasterAdminController)).GetComponent<MasterAdminController>();
			Set(master, "_serverAddressText", Engine.Build("ServerAddress", master.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
			return OpenedBy(master, "DebugButton");
		}

		/// <summary>An admin panel's button that opens and closes its panel, which starts closed.</summary>
		private static Transform OpenedBy(AbstractAdminPanel admin, string buttonName)
		{
			GameObject panel = Engine.Build(admin.name + "Panel", admin.transform);
			panel.SetActive(false);
			typeof(AbstractAdminPanel).GetField("_panel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(admin, panel);
			UnityEngine.UI.Button button = AdminButton(buttonName, admin.transform, admin.OnOpenAdminPanel);
			button.GetComponent<UnityEngine.UI.Text>().text = "Debug";
			typeof(AbstractAdminPanel).GetField("_openPanelButtonText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(admin, button.GetComponent<UnityEngine.UI.Text>());
			return panel.transform;
		}

		private static UnityEngine.UI.Button AdminButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
		{
			var button = Engine.Build(name, parent, typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Button>();
			button.GetComponent<UnityEngine.UI.Text>().text = name;
			button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>The prelogin scene's admin panels: the server's configuration and the Facebook application id.</summary>
		private static void PreloginAdminPanels()
		{
			Transform panels = AdminPanel();
			var server = Engine.Build("ChangeServerAdminPanel", panels, typeof(ChangeServerAdminPanel)).GetComponent<ChangeServerAdminPanel>();
			Set(server, "_currentServerText", Engine.Build("CurrentServer", server.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
			var facebook = Engine.Build("ChangeFacebookIdAdminPanel", panels, typeof(ChangeFacebookIdAdminPanel)).GetComponent<ChangeFacebookIdAdminPanel>();
			Set(facebook, "_facebookAppIdText", Engine.Build("FacebookAppId", facebook.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
			AdminButton("ProductionFacebookId", facebook.transform, facebook.OnProductionFacebookId);
			AdminButton("DevelopmentFacebookId", facebook.transform, facebook.OnDevelopmentFacebookId);
		}

		/// <summary>The side menu as the scene file holds it: its tab, settings and news buttons, and the settings page with its back,
		/// credits and language buttons, the sound buttons and sliders and the notification toggles.</summary>
		private static void MainMenu(GameObject gameplay, MainMenuController controller)
		{
			var menu = Engine.Build("SideMenu", gameplay.transform, typeof(MainMenuSideMenuButtonHandlers)).GetComponent<MainMenuSideMenuButtonHandlers>();
			Click(menu, "SideMenuTab", menu.OnSlideRightSideMenuClick);
			Click(menu, "SettingsButton", menu.OnSettingsButtonClick);
			Click(menu, "NewsButton", menu.OnNewsButtonClick);
			var second = Part<MainMenuSecondPageController>(controller, "_secondPageController", "SecondPage", true);
			var settings = Part<MainMenuSettingsPage>(second, "_settingsPage", "SettingsPage", true);
			Click(settings, "SettingsBackButton", settings.OnSettingsPageBackButtonClick);
			Click(settings, "CreditsButton", settings.OnCreditsButtonClick);
			Click(Part<RectTransform>(settings, "_languageContainer", "Language", true), "LanguageButton", settings.OnSwitchLanguageClick);
			var sound = Part<MainMenuSoundController>(settings, null, "Sound", true);
			Part<RectTransform>(sound, "_musicMuted", "MusicMuted", false);
			Part<RectTransform>(sound, "_sfxMuted", "EffectsMuted", false);
			Click(sound, "MusicButton", sound.OnMusicButtonClicked);
			Click(sound, "EffectsButton", sound.OnEffectsButtonClicked);
			// The sliders start at full volume, as the scene file holds them; the sound controller sets them to the saved volumes.
			var musicSlider = Part<UnityEngine.UI.Slider>(sound, "_musicVolumeSlider", "MusicSlider", true);
			var effectsSlider = Part<UnityEngine.UI.Slider>(sound, "_effectsVolumeSlider", "EffectsSlider", true);
			musicSlider.value = effectsSlider.value = 1f;
			UnityEditor.Events.UnityEventTools.AddPersistentListener(musicSlider.onValueChanged, sound.OnMusicVolumeSliderValueChanged);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(effectsSlider.onValueChanged, sound.OnEfectsVolumeSliderValueChanged);
			var notifications = Part<NotificationsGuiController>(Part<RectTransform>(settings, "_notificationsContainer", "Notifications", true), null, "NotificationToggles", true);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<Toggle>(notifications, "_attackStealNotificationsToggle", "AttackStealNotificationsToggle", true).onValueChanged, notifications.OnAttackStealToggle);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<Toggle>(notifications, "_generalNotificationsToggle", "GeneralNotificationsToggle", true).onValueChanged, notifications.OnGeneralNotificationsToggle);
		}

		/// <summary>GUIManager's message popup and the out-of-cash, session-expired and rating popups it opens, each with the
		/// texts and buttons of its prefab.</summary>
		private static void MessagePopups(GUIManager gui)
		{
			// The popups, on the UI canvas, wake with the scene; the message popup hides them as it initializes.
			var message = Part<MessagePopup>(Find("UI Canvas").transform, null, "MessagePopup", true);
			gui.MessagePopup = message;
			var outOfSpins = Part<PirateKings.GUI.Side_Menu.MessagePopups.OutOfSpinsMessagePopup>(message, "_outOfSpinsMessagePopup", "OutOfSpinsPopup", true);
			Part<Text>(outOfSpins, "_NoSpinsTitle", "NoSpinsTitle", true).text = "Out of spins!";
			Part<Text>(outOfSpins, "_NotEnoughSpinsTitle", "NotEnoughSpinsTitle", true).text = "Not enough spins!";
			// The message popup's buttons call the message popup (its ConfirmAction, and CloseClicked as its modal's close).
			var closeClicked = (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), message,
				typeof(MessagePopup).GetMethod("CloseClicked", BindingFlags.Instance | BindingFlags.NonPublic));
			Set(outOfSpins, "_buttonText", Part<Text>(Click(outOfSpins, "BuySpinsButton", message.ConfirmAction).transform, null, "Price", true));
			Click(outOfSpins, "OutOfSpinsCloseButton", closeClicked);
			var outOfCash = Part<PirateKings.GUI.Side_Menu.MessagePopups.OutOfCashMessagePopup>(message, "_outOfCashMessagePopup", "OutOfCashPopup", true);
			Part<Text>(outOfCash, null, "Title", true).text = "Out of cash!";
			Set(outOfCash, "_buttonText", Part<Text>(Click(outOfCash, "BuyCashButton", message.ConfirmAction).transform, null, "Price", true));
			Click(outOfCash, "OutOfCashCloseButton", closeClicked);
			var expired = Part<PirateKings.GUI.Side_Menu.MessagePopups.SessionExpiredMessagePopup>(message, "_sessionExpiredMessagePopup", "SessionExpiredPopup", true);
			Part<Text>(expired, null, "Text", true).text = "Your session has expired. Log in again to keep playing.";
			Click(expired, "ReloginButton", message.ConfirmAction);
			// The Facebook connect popup that the out-of-spins funnel ends with: its close button closes it; its bottle is a part of its own.
			var facebook = Part<FacebookConnect>(gui, "_facebookConnect", "_facebookConnect", false);
			facebook.PirateBottleImage = Part<tk2dSprite>(facebook, null, "PirateBottleImage", true);
			facebook.CloseButton = Part<UIButton>(facebook, null, "CloseButton", true, typeof(BoxCollider));
			UnityEditor.Events.UnityEventTools.AddPersistentListener(facebook.CloseButton.OnClick, facebook.CloseClicked);
			var rating = Part<RatingPopup>(message, "_ratingPopup", "RatingPopup", true);
			Part<Text>(rating, "TitleText", "Title", true).text = "Enjoying Pirate Kings?";
			var stars = Part<StarsRating>(Part<RectTransform>(rating, "RatingScreen", "RatingScreen", true), null, "Stars", true);
			Set(rating, "_ratingStars", stars);
			// Each star's button rates with its number, as the scene's listener gives it.
			stars.Stars = Enumerable.Range(1, 5).Select(i =>
			{
				GameObject star = Engine.Build("Star" + i, stars.transform, typeof(Image), typeof(UnityEngine.UI.Button));
				Engine.Build("Filled", star.transform);
				star.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => stars.Rate(i));
				return star.transform;
			}).ToArray();
			stars.OKButton = Click(stars, "RateButton", stars.OK);
			Part<RectTransform>(stars, "DisabledButton", "RateButtonDisabled", true);
			Click(Part<RectTransform>(rating, "BadRatingScreen", "BadRatingScreen", false), "SupportButton", rating.Support);
			GameObject good = Part<RectTransform>(rating, "GoodRatingScreen", "GoodRatingScreen", false).gameObject;
			rating.RateUsButtonText = Part<Text>(Click(good.transform, "RateUsButton", rating.AppStore).transform, null, "Label", true);
		}

		/// <summary>A part of the owner as its file holds it: a child with the component, held by the owner's field (if any).</summary>
		private static T Part<T>(Component owner, string field, string name, bool active, params Type[] more) where T : Component
		{
			GameObject go = Engine.Build(name, owner.transform, new[] { typeof(T) }.Concat(more).ToArray());
			go.SetActive(active);
			if (field != null)
				Set(owner, field, Field(owner.GetType(), field).FieldType == typeof(GameObject) ? (object)go : go.GetComponent<T>());
			return go.GetComponent<T>();
		}

		/// <summary>A button that calls the method when clicked (with its fixed argument), as the file's persistent listener does.</summary>
		private static GameObject Click(Component parent, string name, UnityEngine.Events.UnityAction call)
		{
			var button = Engine.Build(name, parent.transform, typeof(Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
			UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, call);
			return button.gameObject;
		}

		private static GameObject Click(Component parent, string name, UnityEngine.Events.UnityAction<int> call, int argument)
		{
			var button = Engine.Build(name, parent.transform, typeof(Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
			UnityEditor.Events.UnityEventTools.AddIntPersistentListener(button.onClick, call, argument);
			return button.gameObject;
		}

		/// <summary>The daily spin's slot machine, with its free coin and its three reels, its treasure chest's animations, and the
		/// slot machine's button: its spin button sends
		/// OnButtonClick to the button's script when released; its free spin video button, the project's pirate button among the
		/// gameplay context's views, holds the uGUI button that calls OnButtonClick.</summary>
		private static void DailySpin(SlotMachine slotMachine, SlotMachineButton button, GameObject gameplay)
		{
			button._freeSpinRvButton = Engine.Build("FreeSpinVideoButton", gameplay.transform, typeof(Button)).GetComponent<Button>();
			Click(button._freeSpinRvButton, "WatchVideoForSpinButton", button.OnButtonClick);
			slotMachine.FreeCoin = Coin("FreeCoin", slotMachine.transform).GetComponent<Coin>();
			Find("TreasureChest").AddComponent<Animation>();
			slotMachine.Wheels = Enumerable.Range(1, 3).Select(i => Engine.Build("Reel" + i, slotMachine.transform, typeof(SlotMachineWheel)).GetComponent<SlotMachineWheel>()).ToList();
			button._button = Engine.Build("SpinButton", button.transform, typeof(DynamicButton), typeof(SideMenuButton), typeof(BoxCollider)).GetComponent<DynamicButton>();
			button._button.GetComponent<SideMenuButton>().Receiver = button.gameObject;
			button._button.GetComponent<SideMenuButton>().Function = "OnButtonClick";
		}

		/// <summary>The free chest: the wheel screen's video button, whose uGUI button calls the view's handler, and the chest that
		/// FXManager's trigger controller animates, whose controller's clips send the chest's animation events: the prize shows
		/// as the chest appears, and a claimed prize's coins hit the top bar before its animation ends. Its popup is scene 2's.</summary>
		private static void FreeChest(GameObject gameplay)
		{
			var nav = Engine.Build("NavFreeChestVideoButton", gameplay.transform, typeof(NavFreeChestVideoButtonView)).GetComponent<NavFreeChestVideoButtonView>();
			var button = Click(nav, "FreeChestButton", nav.ButtonClickedHandler).GetComponent<UnityEngine.UI.Button>();
			Set(nav, "_button", button);
			Set(nav, "_buttonImage", button.GetComponent<UnityEngine.UI.Image>());
			GameObject chest = Engine.Build("WoodenChest", Find("FXManager").transform, typeof(ChestsTriggerController), typeof(Animator));
			Set(Find("FXManager").GetComponent<FXManager>(), "_chestsTriggerController", chest.GetComponent<ChestsTriggerController>());
			Set(chest.GetComponent<ChestsTriggerController>(), "_chestAnimator", chest.GetComponent<Animator>());
			AnimationClip Clip(string name, params string[] events)
			{
				var clip = new AnimationClip { name = name };
				for (int i = 0; i < events.Length; i++)
					clip.AddEvent(new AnimationEvent { functionName = events[i], time = (i + 1f) / (events.Length + 1) });
				return clip;
			}
			chest.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
			{
				animationClips = new[] { Clip("WoodenChestAppear", "TriggerUI"), Clip("CashClaimed", "CoinsAnimationHitsTopBar", "RewardAnimationEnded") }
					.Concat(new[] { "SpinsClaimed", "StarClaimed", "ShieldClaimed", "DailyBonusClaimed" }.Select(state => Clip(state, "RewardAnimationEnded"))).ToArray()
			};
		}

		/// <summary>The buttons of progress: the statistics button, whose click asks StatisticsManager for the statistics, and the
		/// settings page's game services button.</summary>
		private static void Progress()
		{
			Click(Find("MainMenuController").transform, "StatisticsButton", Find("StatisticsManager").GetComponent<StatisticsManager>().ButtonGuiShowStatisticsPopup);
			var settings = Find("SettingsPage").GetComponent<MainMenuSettingsPage>();
			Click(settings, "GameServicesButton", settings.OnGameServicesClick);
		}

		/// <summary>The quests menu, a side menu of the main menu's that its tab opens and closes, with its three quest items, killer,
		/// robber and other, each with its skip button and its claim button, the project's pirate button, holding the uGUI button
		/// that calls the view's handler; and the HUD's quest progress tab: its "QuestProgress" clip fills the bar (the clip's event),
		/// and its claim button's state opens the quests menu as it ends. They follow the spin button among the gameplay context's views.</summary>
		private static void Quests(GameObject gameplay, MainMenuController controller)
		{
			var menu = Engine.Build("QuestsMenu", gameplay.transform, typeof(RectTransform), typeof(Animator), typeof(QuestsMenuController)).GetComponent<QuestsMenuController>();
			Set(controller, "_questsMenuAnimator", menu.GetComponent<Animator>());
			Set(controller, "_questsMenuRectTransform", menu.GetComponent<RectTransform>());
			Click(menu, "QuestsTab", controller.OpenQuestsMenu);
			Set(menu, "_questItemsGameObjects", new[] { "KillerQuest", "RobberQuest", "OtherQuest" }.Select(name =>
			{
				var item = Engine.Build(name, menu.transform, typeof(QuestItemView)).GetComponent<QuestItemView>();
				Set(item, "_skipButton", Click(item, "SkipButton", item.ReportSkipButtonClicked).GetComponent<UnityEngine.UI.Button>());
				GameObject claim = Engine.Build("_claimButton", item.transform, typeof(Button));
				Click(claim.transform, "ClaimButton", item.ReportClaimButtonCilcked);
				Set(item, "_claimButton", claim.GetComponent<Button>());
				return item.gameObject;
			}).ToArray());
			var tab = Engine.Build("QuestProgressTab", gameplay.transform, typeof(QuestProgressTab)).GetComponent<QuestProgressTab>();
			Animator animator = Animator(tab.gameObject);
			var progress = new AnimationClip { name = "QuestProgress" };
			progress.AddEvent(new AnimationEvent { functionName = "PlayProgressBarAnimation", time = 0.1f });
			animator.runtimeAnimatorController.animationClips = new[] { progress };
			var end = ScriptableObject.CreateInstance<QuestProgressEndStateBehaviour>();
			animator.runtimeAnimatorController.stateBehaviours["QuestProgress"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<QuestProgressStateBehaviour>(), end };
			animator.runtimeAnimatorController.stateBehaviours["QuestRewardClaimed"] = new StateMachineBehaviour[] { end };
			Set(tab, "_animator", animator);
			GameObject claimQuest = Click(tab, "ClaimQuestButton", tab.OnClaimButtonClicked);
			claimQuest.SetActive(false);
			Set(tab, "_claimButton", claimQuest);
		}

		/// <summary>The powerup store: the powerups indicator's button opens it on the gameplay context's layer, with an item for
		/// each timed powerup, whose buy button calls the item's handler.</summary>
		private static void PowerupStore()
		{
			var indicator = Find("PowerupsIndicator").GetComponent<PowerupsIndicatorView>();
			Click(indicator, "PowerupsIndicatorButton", indicator.OnIndicatorClicked);
			GameObject store = Engine.BuildAsset(() =>
			{
				GameObject popup = Engine.Build("PowerupStorePopup", null, typeof(RectTransform), typeof(PowerupStoreView));
				Set(popup.GetComponent<PowerupStoreView>(), "_powerupsContainer", Engine.Build("Powerups", popup.transform, typeof(RectTransform)).transform);
				GameObject item = Engine.Build("PowerupStoreItem", null, typeof(RectTransform), typeof(PowerupStoreItemView));
				Click(item.transform, "BuyButton", item.GetComponent<PowerupStoreItemView>().BuyButtonClickedHandler);
				Set(popup.GetComponent<PowerupStoreView>(), "_powerupStoreItemPrefab", Engine.Activate(item).GetComponent<PowerupStoreItemView>());
				return Engine.Activate(popup);
			});
			var entry = new PopupNameTypeToPrefab();
			Set(entry, "_popupName", PopupNamesType.PowerupStore);
			Set(entry, "_prefabObject", store);
			Set(entry, "_popupLayer", Engine.Build("PowerupStoreLayer", Find("GameplayContext").transform, typeof(RectTransform)).GetComponent<RectTransform>());
			((List<PopupNameTypeToPrefab>)Field(typeof(PopupPrefabsHolder), "_popupNameToPrefabs").GetValue(Find("PopupManager").GetComponent<PopupPrefabsHolder>())).Add(entry);
		}

		/// <summary>Powerups in the game scene: the double hit's view, whose watch button calls the view's handler, the double hit's
		/// cannon indicator, hidden until the powerup starts, the bottle that PowerupFxManager flies for each bought powerup,
		/// whose controller leaves its prep for the wheel, and its bonus cash text.</summary>
		private static void Powerups(GameObject gameplay)
		{
			var doubleHit = Engine.Build("DoubleHitPowerup", gameplay.transform, typeof(DoubleHitPowerupView)).GetComponent<DoubleHitPowerupView>();
			GameObject watch = Engine.Build("_watchVideoButton", doubleHit.transform);
			Click(watch.transform, "WatchVideoButton", doubleHit.WatchVideoButtonClicked);
			Set(doubleHit, "_watchVideoButton", watch);
			StateMachineBehaviour Phase(PowerupBottleAnimationState state)
			{
				var behaviour = ScriptableObject.CreateInstance<PowerupBottleAnimationStateBehaviour>();
				Set(behaviour, "_state", state);
				return behaviour;
			}
			var controller = new RuntimeAnimatorController { nextStates = { ["GoToWheel"] = "FlyToWheel" } };
			controller.stateBehaviours["GoToWheel"] = new[] { Phase(PowerupBottleAnimationState.Prep) };
			controller.stateBehaviours["FlyToWheel"] = new[] { Phase(PowerupBottleAnimationState.GoToWheel) };
			GameObject bottle = Engine.BuildAsset(() =>
			{
				GameObject model = Engine.Build("PowerupBottle", null, typeof(Vector3Tween));
				Engine.Build("Bottle", model.transform, typeof(MeshRenderer), typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = controller;
				return model;
			});
			GameObject cannon = Engine.Build("_doubleHitPowerupCannonIndicator", Find("PowerupFxManager").transform);
			cannon.SetActive(false);
			Set(Find("PowerupFxManager").GetComponent<PowerupFxManager>(), "_doubleHitPowerupCannonIndicator", cannon);
			Set(Find("PowerupFxManager").GetComponent<PowerupFxManager>(), "_powerupTypeToModel", Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>()
				.Select(type => new PowerupTypeToModel { Type = type, Model = bottle }).ToArray());
			// The bonus cash that a cash multiplier or a double hit brings shows as the multiplier's text.
			Set(Find("PowerupFxManager").GetComponent<PowerupFxManager>(), "_cashMultiplierTextPrefab", Prefab("CashMultiplierText", typeof(TMPro.TextMeshProUGUI)));
		}

		/// <summary>A slot machine coin: its model plays the coin's drop.</summary>
		private static GameObject Coin(string name, Transform parent)
		{
			GameObject coin = Engine.Build(name, parent, typeof(Coin), typeof(BoxCollider));
			GameObject model = Engine.Build("Model", coin.transform, typeof(Animation));
			model.GetComponent<Animation>().clip = new AnimationClip { name = "Coin", length = 0.8f };
			coin.GetComponent<Coin>().Model = model;
			return coin;
		}

		/// <summary>What the attack and the steal reach in the scene: the camera's zoom on each steal island, the attack buttons with
		/// their sprites and the item that a tap on each attacks, and the steal buttons, hidden until a steal.</summary>
		private static void AttackAndSteal()
		{
			Find("CameraManager").GetComponent<CameraManager>().EnemyIslandZoomPositions = new Vector3[3];
			var attackButtons = Find("AttackButtons").GetComponent<AttackButtons>();
			foreach (var (button, item) in new[] { ("Animal", "Animals"), ("Building", "Building"), ("Nature", "Nature"), ("Ship", "Ships"), ("Treasure", "Artifacts") })
				UnityEditor.Events.UnityEventTools.AddStringPersistentListener(Part<UIButton>(attackButtons, button + "AttackButton", button + "AttackButton", true,
					typeof(tk2dSprite), typeof(BoxCollider)).OnClick, attackButtons.AttackClicked, item);
			var gui = Find("GUIManager").GetComponent<GUIManager>();
			gui.StealButtons = Enumerable.Range(1, 3).Select(i => Part<StealButton>(gui, null, "StealButton" + i, false, typeof(BoxCollider))).ToArray();
		}

		/// <summary>The islands that the scene file places in IslandManager's containers, each of its type.</summary>
		private static void Islands(IslandManager manager)
		{
			Island Build(string name, string container, Island.IslandType type)
			{
				Transform parent = manager.transform.Find(container) ?? Engine.Build(container, manager.transform).transform;
				var island = Engine.Build(name, parent, typeof(Island), typeof(BoxCollider)).GetComponent<Island>();
				island.Type = type;
				return island;
			}
			Engine.Build("AttackIslandShallowWater", manager.transform, typeof(MeshRenderer), typeof(ValueToTween));
			manager.PlayerIsland = Build("PlayerIsland", "PlayerIslandContainer", Island.IslandType.MyIsland);
			manager.AttackIsland = Build("AttackIsland", "ViewIslandContainer", Island.IslandType.AttackIsland);
			manager.StealIslands = Enumerable.Range(0, 3).Select(i => Build("StealIsland" + (i + 1), "StealIslandContainer", Island.IslandType.StealIsland)).ToArray();
			var avatars = Find("IslandAvatars").GetComponent<IslandAvatars>();
			avatars.StealAvatars = manager.StealIslands.Select((island, i) =>
			{
				island.IslandIndex = i;
				return Engine.Build("StealAvatar" + (i + 1), avatars.transform, typeof(PlayerAvatar)).GetComponent<PlayerAvatar>();
			}).ToArray();
		}

		/// <summary>The avatar popups that GUIManager opens: prefab assets, outside the scene until opened.</summary>
		private static void AvatarPopupPrefabs(GUIManager gui)
		{
			Set(gui, "_newAvatarPopupPrefab", Prefab("NewAvatarPopup", typeof(PirateKings.GUI.Popups.NewAvatarPopup)).GetComponent<PirateKings.GUI.Popups.NewAvatarPopup>());
			Set(gui, "_duplicateAvatarPopupPrefab", Prefab("DuplicateAvatarPopup", typeof(DuplicateAvatarPopup)).GetComponent<DuplicateAvatarPopup>());
			Set(gui, "_firstTimeAvatarPopupPrefab", Prefab("FirstTimeAvatarPopup", typeof(PirateKings.GUI.Popups.FirstTimeAvatarPopup)).GetComponent<PirateKings.GUI.Popups.FirstTimeAvatarPopup>());
		}

		/// <summary>The islands' parts as the scene file holds them: each island's five item containers of their types (the
		/// player's own constructable, with its repair button) with the builders' animation, the GUI camera, the player's island that a touch views,
		/// the finished-island message that a touch sails on, and the next island's map that the sailing shows.</summary>
		private static void IslandParts(IslandManager manager, GUIManager gui)
		{
			GameObject building = Engine.Build("BuildingAnimationPrefab", manager.transform, typeof(BuildingAnimation));
			building.SetActive(false);
			var builders = Engine.Build("BuildersAnimation", building.transform, typeof(BuildersAnimationNew)).GetComponent<BuildersAnimationNew>();
			Set(builders, "_animationNames", new[] { "Hammer", "Saw", "Carry" });
			building.GetComponent<BuildingAnimation>().BuildersAnimation = builders;
			foreach (Island island in new[] { manager.PlayerIsland, manager.AttackIsland }.Concat(manager.StealIslands))
				foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
				{
					string field = type.ToString().TrimEnd('s');
					var container = Engine.Build(field, island.transform, typeof(ItemContainer)).GetComponent<ItemContainer>();
					container.ItemType = type;
					container.Constructable = island == manager.PlayerIsland;
					container.BuildingAnimationPrefab = building.GetComponent<BuildingAnimation>();
					if (container.Constructable)
					{
						container.RepairButton = Engine.Build("RepairButton", container.transform, typeof(RepairButton), typeof(BoxCollider)).GetComponent<RepairButton>();
						container.RepairButton.gameObject.SetActive(false);
					}
					typeof(Island).GetField(field).SetValue(island, container);
				}
			gui.gameObject.AddComponent<Camera>();
			manager.PlayerIsland.gameObject.AddComponent<BoxCollider>();
			manager.PlayerIsland.gameObject.AddComponent<PlayerIslandTransition>();
			GameObject finished = Engine.Build("FinishedIsland", gui.transform, typeof(GUIFader), typeof(SideMenuButton), typeof(BoxCollider));
			finished.SetActive(false);
			finished.GetComponent<SideMenuButton>().Receiver = gui.gameObject;
			finished.GetComponent<SideMenuButton>().Function = "CompleteIsland";
			gui.FinishedIsland = finished.GetComponent<GUIFader>();
			GameObject nextIsland = Engine.Build("_nextIslandPopupPrefab", gui.transform, typeof(NextIslandMapPopup));
			nextIsland.SetActive(false);
			var map = Engine.Build("NextIslandMap", nextIsland.transform, typeof(NextIslandMap)).GetComponent<NextIslandMap>();
			nextIsland.GetComponent<NextIslandMapPopup>().NextIslandMap = map;
			map.Ship = Engine.Build("Ship", map.transform, typeof(Animation)).GetComponent<Animation>();
			map.Ship.clip = new AnimationClip { name = "Sail", length = 3f };
			Set(gui, "_nextIslandPopupPrefab", nextIsland.GetComponent<NextIslandMapPopup>());
		}

		/// <summary>The islands' buttons: the shop's tab opens and closes it, each shop item's button buys (or repairs) it, the island name's
		/// back button leaves another player's island, the news entry (a prefab) shows the island of who did the news, and the
		/// attack menu's target entry (a prefab) aims at another target.</summary>
		private static void IslandButtons(IslandShop shop, GameObject otherIslands)
		{
			Engine.Build("ShopTab", shop.transform, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(shop.OnTabClicked);
			foreach (IslandShopItem item in shop.GetComponentsInChildren<IslandShopItem>(true))
				item.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(item.OnRelease);
			var nameView = Find("IslandNameView").GetComponent<IslandNameView>();
			nameView.BackButton = Engine.Build("BackButton", nameView.transform, typeof(SideMenuButton), typeof(BoxCollider));
			nameView.BackButton.GetComponent<SideMenuButton>().Receiver = otherIslands;
			nameView.BackButton.GetComponent<SideMenuButton>().Function = "ReturnToWheel";
			// The top bar's close tab closes the bar, or shows its closed content again (TopMenu.OnCloseButton).
			var topMenu = Find("TopMenu").GetComponent<TopMenu>();
			topMenu.CloseTab = Engine.Build("CloseTab", topMenu.transform, typeof(SideMenuButton), typeof(BoxCollider)).transform;
			topMenu.CloseTab.GetComponent<SideMenuButton>().Receiver = topMenu.gameObject;
			topMenu.CloseTab.GetComponent<SideMenuButton>().Function = "OnCloseButton";
			Find("NewsMenu").GetComponent<NewsMenu>().NewsItemPrefab = Prefab("NewsItem", typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
			Find("AttackMenu").GetComponent<AttackMenu>().TargetItemPrefab = Prefab("TargetItem", typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
		}

		/// <summary>The islands map's parts for the completed islands: its close button, the islands' container that its scroll
		/// moves, its island (with its pirates' places) and path line that it copies for each island, the pirate bar, the pirate shop's five pirates, each a button that buys it, and the claim bar
		/// with its button that claims the gold bucket.</summary>
		private static void IslandMapParts(IslandMap map)
		{
			map.ScrollContent = Engine.Build("ScrollContent", map.transform, typeof(ValueToTween)).transform;
			map.IslandContainer = Engine.Build("IslandContainer", map.ScrollContent, typeof(ValueToTween)).transform;
			GameObject island = Engine.Build("IslandMapScrollableItem", map.transform, typeof(IslandMapScrollableItem));
			island.SetActive(false);
			island.GetComponent<IslandMapScrollableItem>().PiratePositions = Enumerable.Range(1, 5).Select(i => Engine.Build("PiratePosition" + i, island.transform).transform).ToArray();
			map.IslandMapScrollableItem = island.GetComponent<IslandMapScrollableItem>();
			GameObject line = Engine.Build("MapLine", map.transform, typeof(MapLine));
			line.SetActive(false);
			map.MapLinePrefabs = new[] { line.GetComponent<MapLine>() };
			map.CloseButtonRibbon = Engine.Build("CloseButtonRibbon", map.transform).transform;
			map.CloseButton = Engine.Build("MapCloseButton", map.CloseButtonRibbon, typeof(tk2dSprite), typeof(UIButton), typeof(SideMenuButton), typeof(BoxCollider)).GetComponent<tk2dSprite>();
			map.CloseButton.GetComponent<SideMenuButton>().Receiver = map.gameObject;
			map.CloseButton.GetComponent<SideMenuButton>().Function = "Close";
			map.PirateBar = Engine.Build("PirateBar", map.transform, typeof(PirateBar), typeof(BoxCollider)).GetComponent<PirateBar>();
			map.PirateBar.gameObject.SetActive(false);
			map.PirateShop = Engine.Build("PirateShop", map.transform, typeof(PirateShop)).GetComponent<PirateShop>();
			map.PirateShop.gameObject.SetActive(false);
			map.PirateShop.Buttons = Enumerable.Range(1, 5).Select(i =>
			{
				GameObject pirate = Engine.Build("Pirate" + i, map.PirateShop.transform, typeof(PirateShopItem), typeof(SideMenuButton), typeof(BoxCollider));
				pirate.GetComponent<SideMenuButton>().Receiver = pirate;
				pirate.GetComponent<SideMenuButton>().Function = "OnPressed";
				return pirate.GetComponent<PirateShopItem>();
			}).ToList();
			var claimBar = Engine.Build("ClaimProgressBar", map.transform, typeof(ClaimProgressBarView)).GetComponent<ClaimProgressBarView>();
			GameObject claim = Engine.Build("ClaimBucketButton", claimBar.transform, typeof(UnityEngine.UI.Button));
			claim.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(claimBar.OnClaimButtonPressed);
			Set(claimBar, "_claimButton", claim.GetComponent<UnityEngine.UI.Button>());
		}

		/// <summary>The player's pirate character, that a touch opens the islands map with.</summary>
		private static void CompletedIslandsButtons(GameObject gameplay)
		{
			Engine.Build("PlayerPirateCharacter", gameplay.transform, typeof(PirateCharacterClickOpenMyIslandsController), typeof(PirateCharacterMyIslandsTutorialController));
		}

		/// <summary>The wheel's twelve segments, each a view of its segment and of its bet, held by the wheel and its view.</summary>
		private static void WheelSegments(PirateKingWheelView view, Wheel wheel)
		{
			GameObject[] segments = Enumerable.Range(1, 12)
				.Select(i => Engine.Build("Segment" + i, view.transform, typeof(WheelSegmentView), typeof(WheelBetSegmentView))).ToArray();
			Set(view, "_wheelSegments", segments);
			Set(wheel, "_segmentObjects", segments);
		}

		/// <summary>The bet controls' plus and minus buttons, each held by its field, touched through the project's input.</summary>
		private static void BetButtons(Transform controls)
		{
			foreach (string button in new[] { "_increaseBetButton", "_decreaseBetButton" })
				Set(controls.GetComponent<PirateKingsSpinBetControlsView>(), button, Animator(Engine.Build(button, controls, typeof(PirateKingsSpinBetButton), typeof(BoxCollider)),
					"PressButton", "ButtonPressed", "UnlockButton", "ButtonUnlocked").GetComponent<PirateKingsSpinBetButton>());
		}

		/// <summary>An Animator with the plainest form of its controller: the state that each trigger leads to.</summary>
		private static Animator Animator(GameObject owner, params string[] triggersAndStates)
		{
			Animator animator = owner.GetComponent<Animator>() ?? owner.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController();
			for (int i = 0; i + 1 < triggersAndStates.Length; i += 2)
				animator.runtimeAnimatorController.transitions[triggersAndStates[i]] = triggersAndStates[i + 1];
			return animator;
		}

		/// <summary>Scene 2, loaded with the game: the popup, indicator, powerup and gifts top-bar contexts.</summary>
		private static void BuildGameInterface()
		{
			GameObject popups = Engine.Build("PopupContext", null, typeof(PopupContextView));
			ActionPopups(popups.GetComponent<PopupContextView>());
			GameObject manager = Engine.Build("PopupManager", popups.transform, typeof(PopupManagerView));
			PopupPrefabs(manager);
			PromotionPopups(manager);
			// The text message shows as its animator fades it in from clear.
			Part<Text>(manager.GetComponent<PopupManagerView>(), "_textMessageText", "TextMessage", true).color = new Color(1f, 1f, 1f, 0f);
			Engine.Build("GameIndicatorsContext", null, typeof(GameIndicatorsContextView));
			Engine.Build("PowerupContext", null, typeof(PowerupContextView));
			Engine.Build("ClaimGiftsTopBarContentContext", null, typeof(ClaimGiftsTopBarContentContextView));
			Engine.Build("PowerupsIndicator", null, typeof(PowerupsIndicatorView));
			// The side menu's free chest video button: the gameplay context mediates it once the popup manager it opens is bound.
			var menuFreeChest = Engine.Build("MenuFreeChestVideoButton", null, typeof(MenuFreeChestVideoButtonView)).GetComponent<MenuFreeChestVideoButtonView>();
			Set(menuFreeChest, "_buttonImage", Click(menuFreeChest, "MenuFreeChestButton", menuFreeChest.ButtonClickedHandler).GetComponent<Image>());
			FriendsInterface();
			PowerupStore();
		}

		/// <summary>The action popups of the popup scene: the attack's result shows in its AttackDoneActionPopup, the steal's in its
		/// own; the steal hint offer's button plays the video.</summary>
		private static void ActionPopups(PopupContextView popups)
		{
			popups.ActionPopupManager = Engine.Build("ActionPopupManager", popups.transform, typeof(ActionPopupManager)).GetComponent<ActionPopupManager>();
			Part<AttackDoneActionPopup>(popups.ActionPopupManager, "_attackPopup", "AttackDoneActionPopup", false);
			Part<ButtonActionPopup>(popups.ActionPopupManager, "_stealPopup", "StealActionPopup", false);
			var rvStealPopup = Part<RvStealPopup>(popups.ActionPopupManager, "_rvStealPopup", "RvStealPopup", false);
			Click(rvStealPopup, "WatchVideoButton", rvStealPopup.PlayVideo);
		}

		/// <summary>The popup manager's list of popup prefabs: each popup whose prefab ships in Resources/Popups
		/// ("Popups/" + name + "Popup"), opened on the popup layer.</summary>
		private static void PopupPrefabs(GameObject popupManager)
		{
			Transform layer = popupManager.transform.Find("PopupLayer") ?? Engine.Build("PopupLayer", popupManager.transform, typeof(RectTransform)).transform;
			var holder = popupManager.GetComponent<PopupPrefabsHolder>();
			var list = (System.Collections.Generic.List<PopupNameTypeToPrefab>)Field(typeof(PopupPrefabsHolder), "_popupNameToPrefabs").GetValue(holder)
				?? new System.Collections.Generic.List<PopupNameTypeToPrefab>();
			Set(holder, "_popupNameToPrefabs", list);
			foreach (PopupNamesType name in Enum.GetValues(typeof(PopupNamesType)))
			{
				if (!File.Exists(System.IO.Path.Combine(Resources.Root, "Popups", name + "Popup.prefab.json")))
					continue;
				var entry = new PopupNameTypeToPrefab();
				Set(entry, "_popupName", name);
				Set(entry, "_prefabObject", Resources.Load("Popups/" + name + "Popup"));
				Set(entry, "_popupLayer", layer.GetComponent<RectTransform>());
				list.Add(entry);
			}
		}

		private static void BuildPreloader()
		{
			GameObject camera = Engine.Build("Main Camera", null, typeof(Camera), typeof(tk2dCamera));
			camera.tag = "MainCamera";
			Engine.Build("Canvas", null, typeof(Canvas));
			// The dark background behind the prelogin's popups.
			Engine.Build("UguiDarkBackgrounds", null, typeof(UguiDarkBackgrounds));
			// The prelogin context is the scene's own object: it goes, and its context with it, when the game scene loads; the
			// preloader's object stays (GameMidLoad keeps it) until the game shows.
			Engine.Build("PreloginContext", null, typeof(PreloginContextView));
			GameObject preloader = Engine.Build("Preloader", null, typeof(Preloader), typeof(GameMidLoad), typeof(TemplatePopupManager));
			Engine.Build("LoadingBar", preloader.transform, typeof(UILoadingBar));
			GameObject buttons = Engine.Build("LoginControlButtons", preloader.transform);
			Set(preloader.GetComponent<GameMidLoad>(), "_loginControlButtons", buttons);
			LoginButton("PlayButton", buttons, preloader, "ClickedPlay");
			LoginButton("FacebookButton", buttons, preloader, "ClickedFB");
			PreloginAdminPanels();
		}

		private static void LoginButton(string name, GameObject parent, GameObject target, string function)
		{
			var button = Engine.Build(name, parent.transform, typeof(PreloaderButton)).GetComponent<PreloaderButton>();
			button.Target = target;
			button.FunctionName = function;
			button.Raycaster = Camera.main ?? UnityEngine.Object.FindObjectOfType<Camera>();
		}

		/// <summary>The promotion or tournament icon with the prefabs it makes (the tournament counter, the promotional nav
		/// button), and the tournament effects' animator controllers.</summary>
		private static void Promotions(GameObject gameplay)
		{
			var icon = Engine.Build("PromoOrTournamentIcon", gameplay.transform, typeof(RectTransform), typeof(PromoOrTournamentIconView)).GetComponent<PromoOrTournamentIconView>();
			Set(icon, "_tournamentCounterPrefab", FilledAsset("TournamentCounter", go =>
			{
				var counter = go.GetComponent<TournamentCounterView>();
				ButtonTo(go, counter.OnCounterClick);
			}, typeof(TournamentCounterView)));
			Set(icon, "_promoNavButtonPrefab", FilledAsset("PromotionalNavButton", go =>
			{
				var navButton = go.GetComponent<PromotionalNavButtonView>();
				UnityEventTools.AddPersistentListener(go.transform.Find("_promoIconButton").GetComponent<UnityEngine.UI.Button>().onClick, navButton.ButtonClickedHandler);
			}, typeof(PromotionalNavButtonView)));
			Engine.Build("UpdateTournamentCounterFx", Find("TournamentsFxManager").transform, typeof(UpdateTournamentCounterFxController));
			GameObject claimFx = Engine.Build("ClaimTournamentGiftsFx", Find("TournamentsFxManager").transform, typeof(ClaimTournamentGiftsFxController));
			Set(claimFx.GetComponent<ClaimTournamentGiftsFxController>(), "_giftsImage", Enumerable.Range(1, 4)
				.Select(i => Engine.Build("Gift" + i, claimFx.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()).ToArray());
			Animator(Engine.Build("_animator", claimFx.transform), "claim", "claim_animation_end");
			Set(Find("TournamentsFxManager").GetComponent<TournamentsFxManager>(), "_claimGiftsFxController", claimFx.GetComponent<ClaimTournamentGiftsFxController>());
			GameObject counterFx = Find("UpdateTournamentCounterFx");
			Animator(Engine.Build("_animator", counterFx.transform), "play_skull_animation", "skull_reached_counter");
			Set(Find("TournamentsFxManager").GetComponent<TournamentsFxManager>(), "_counterFxController", counterFx.GetComponent<UpdateTournamentCounterFxController>());
		}

		/// <summary>The side menu's My Pirates and premium store buttons, the My Pirates page with its avatar categories, icons
		/// and chest banner, the avatar popups' buttons, the bucket that shows the player's avatar, and the bought chest's animator.</summary>
		private static void MyPirates(GameObject gameplay, MainMenuController menu)
		{
			var handlers = gameplay.transform.Find("SideMenu").GetComponent<MainMenuSideMenuButtonHandlers>();
			Click(handlers, "MyPiratesButton", handlers.OnMyPiratesButtonClick);
			Click(handlers, "BuyCashSpinsButton", handlers.OnBuyCashSpinsButtonClick);
			var page = Part<MainMenuMyPirateAvatarsPage>(menu.transform.Find("SecondPage").GetComponent<MainMenuSecondPageController>(), "_myPirateAvatarsPage", "MyPiratesPage", true,
				typeof(PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarReceivedSequenceManager), typeof(PirateKings.Framework.Mediators.MyPirateAvatarsView)).gameObject;
			Click(page.transform, "MyPiratesBackButton", menu.ReturnToSideMenuFromSecondPage);
			GameObject displayer = Part<PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarInventoryDisplayer>(page.GetComponent<MainMenuMyPirateAvatarsPage>(),
				"_pirateAvatarsInventoryDisplayer", "Avatars", true).gameObject;
			GameObject icon = FilledAsset("PirateAvatarIcon", go => ButtonTo(go, go.GetComponent<PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarSelectableIcon>().OnIconClicked),
				typeof(RectTransform), typeof(PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarSelectableIcon));
			Set(displayer.GetComponent<PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarInventoryDisplayer>(), "_categoryDisplayers", new[]
			{
				PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.Common, PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.Rare,
				PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.Special, PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.Legendary
			}.Select(category =>
			{
				var categoryDisplayer = Engine.Build(category + "Avatars", displayer.transform, typeof(RectTransform), typeof(PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarCategoryDisplayer))
					.GetComponent<PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarCategoryDisplayer>();
				Set(categoryDisplayer, "_pirateAvatarCategory", category);
				Set(categoryDisplayer, "_pirateAvatarIconPrefab", icon);
				return categoryDisplayer;
			}).ToArray());
			var banner = Engine.Build("MoreAvatarsBanner", page.transform, typeof(MoreAvatarsBanner)).GetComponent<MoreAvatarsBanner>();
			Set(page.GetComponent<MainMenuMyPirateAvatarsPage>(), "_moreAvatarsBanner", banner);
			Set(banner, "_button", Click(banner, "BuyChestButton", banner.OnBuyChestButtonGUI).GetComponent<UnityEngine.UI.Button>());
			Set(banner, "_avatarReceivedSequenceManager", page.GetComponent<PirateKings.Game.MyPirateAvatar.VisualBehaviours.PirateAvatarReceivedSequenceManager>());
			var bucket = Engine.Build("PlayerPirateCharacterBucket", null, typeof(PirateKings.Game.MyPirateAvatar.Controllers.PlayerPirateCharacterBucketAppearanceController));
			Set(bucket.GetComponent<PirateKings.Game.MyPirateAvatar.Controllers.PlayerPirateCharacterBucketAppearanceController>(), "_characterBucketPrefab",
				FilledAsset("CharacterBucket", go => { }, typeof(PirateKings.Game.MyPirateAvatar.Controllers.PlayerPirateCharacterBucketController)));
			Set(Find("GUIManager").GetComponent<GUIManager>(), "_firstTimeAvatarPopupPrefab", FilledAsset("FirstTimeAvatarPopup", go =>
				Click(go.transform, "FirstAvatarClaimButton", go.GetComponent<PirateKings.GUI.Popups.FirstTimeAvatarPopup>().ButtonGuiClaim), typeof(PirateKings.GUI.Popups.FirstTimeAvatarPopup))
				.GetComponent<PirateKings.GUI.Popups.FirstTimeAvatarPopup>());
			Set(Find("GUIManager").GetComponent<GUIManager>(), "_newAvatarPopupPrefab", FilledAsset("NewAvatarPopup", go =>
			{
				var popup = go.GetComponent<PirateKings.GUI.Popups.NewAvatarPopup>();
				Click(go.transform, "UseNowButton", popup.ButtonGuiUseNow);
				Click(go.transform, "NewAvatarBackButton", popup.ButtonGuiBack);
			}, typeof(PirateKings.GUI.Popups.NewAvatarPopup)).GetComponent<PirateKings.GUI.Popups.NewAvatarPopup>());
			GameObject chest = Engine.Build("_avatarBoughtSequence", Find("FXManager").transform, typeof(PirateKings.Assets.Game.MyPirateAvatar.AnimationSequences.AvatarBoughtSequence));
			Animator(Engine.Build("_magicChestAnimator", chest.transform)).runtimeAnimatorController
				.stateBehaviours["PearlChestOpen"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<PirateKings.Game.MyPirateAvatar.AnimationBehaviours.NewAvatarReveal>() };
		}

		/// <summary>The premium store that the top wood bar shows, with its items' and special offer's buttons (the purchase
		/// button and the store's status bar show), the ribbon that closes the bar, and the chest that PremiumStoreFxManager
		/// opens for a bought special offer.</summary>
		private static void PremiumStore(TopWoodBarView bar)
		{
			Click(bar.transform, "RibbonButton", bar.OnRibbonClicked);
			Set(bar, "_premiumStorePrefab", Engine.BuildAsset(() =>
			{
				var store = Engine.Build("PremiumStore", null, typeof(PirateKings.Assets.Scripts.Framework.Views.PremiumStore.PremiumStoreView))
					.GetComponent<PirateKings.Assets.Scripts.Framework.Views.PremiumStore.PremiumStoreView>();
				Set(store, "_storeItemPrefab", FilledAsset("PremiumStoreItem", item =>
					ButtonTo(item, item.GetComponent<PirateKings.Assets.Scripts.GUI.Store.PremiumStoreItemNew>().OnItemClicked), typeof(PirateKings.Assets.Scripts.GUI.Store.PremiumStoreItemNew))
					.GetComponent<PirateKings.Assets.Scripts.GUI.Store.PremiumStoreItemNew>());
				Engine.Activate(store.gameObject);
				foreach (string shown in new[] { "_purchaseButton", "_playerResourcesStatusBar" })
					store.transform.Find(shown).gameObject.SetActive(true);
				ButtonTo(store.transform.Find("_purchaseButton").gameObject, store.OnPurchaseSpecialOfferButtonClick);
				return store;
			}));
			Set(Find("PremiumStoreFxManager").GetComponent<PremiumStoreFxManager>(), "_specialOfferBundleAnimationPrefab", FilledAsset("SpecialOfferBundleAnimation", go => { },
				typeof(RectTransform), typeof(PirateKings.Framework.Controllers.Store.BundlePurchasedAnimationController)));
		}

		/// <summary>The popups of the tournament and the promotions in the popup manager's list, each on the popup layer, with
		/// their buttons' calls and animator controllers.</summary>
		private static void PromotionPopups(GameObject popupManager)
		{
			var layer = popupManager.transform.Find("PopupLayer").GetComponent<RectTransform>();
			var popups = (List<PopupNameTypeToPrefab>)Field(typeof(PopupPrefabsHolder), "_popupNameToPrefabs").GetValue(popupManager.GetComponent<PopupPrefabsHolder>());
			void Popup(PopupNamesType name, GameObject prefab)
			{
				var entry = new PopupNameTypeToPrefab();
				Set(entry, "_popupName", name);
				Set(entry, "_prefabObject", prefab);
				Set(entry, "_popupLayer", layer);
				popups.Add(entry);
			}
			Popup(PopupNamesType.Tournament, FilledAsset("TournamentPopup", go =>
			{
				var view = go.GetComponent<TournamentPopupView>();
				Animator(go.transform.Find("_animator").gameObject, "OpenPopup", "TournamentPopupOpen", "ClosePopup", "TournamentPopupClose");
				Click(go.transform, "CloseButton", view.Close);
				Click(go.transform.Find("_contentView"), "InfoButton", view.OnExplanationButtonClicked);
				Click(go.transform.Find("_tournamentExplanationView"), "CloseExplanationButton", view.OnExplanationViewCloseButtonClicked);
				Transform claimView = go.transform.Find("_claimPrizeView");
				Click(claimView, "ClaimPrizeButton", claimView.GetComponent<TournamentClaimPrizeView>().OnClaimPrizeButtonClicked);
				claimView.gameObject.SetActive(false);
				go.transform.Find("_tournamentExplanationView").gameObject.SetActive(false);
				Transform row = go.transform.Find("_tournamentLeaderboardListView/_rowPrefab");
				var item = Engine.Activate(Engine.Build("LeaderboardItem", row, typeof(TournamentLeaderboardItemView))).GetComponent<TournamentLeaderboardItemView>();
				Set(item, "_tiersViewData", Enumerable.Range(0, 3).Select(tier => new TierViewData { TierId = tier, ShowCup = tier == 0 }).ToArray());
				typeof(PirateKings.Assets.Scripts.GUI.VirtualItemList.VirtualListItemRowView<TournamentViewData>).GetField("_itemViews", BindingFlags.Instance | BindingFlags.NonPublic)
					.SetValue(row.GetComponent<PirateKings.Framework.Views.FriendsConnect.TournamentListRowView>(), new List<PirateKings.Assets.Scripts.GUI.VirtualItemList.VirtualListItemView<TournamentViewData>> { item });
				row.gameObject.SetActive(false);
			}, typeof(TournamentPopupView)));
			Popup(PopupNamesType.Promo, FilledAsset("PromoPopup", go =>
			{
				var view = go.GetComponent<PromoPopupView>();
				Animator animator = Animator(go);
				animator.runtimeAnimatorController.entryState = "FadeIn";
				animator.enabled = false;
				UnityEventTools.AddPersistentListener(go.transform.Find("_closeButton").GetComponent<UnityEngine.UI.Button>().onClick, view.CloseClickHandler);
				UnityEventTools.AddPersistentListener(go.transform.Find("_button").GetComponent<UnityEngine.UI.Button>().onClick, view.ButtonClickHandler);
			}, typeof(Animator), typeof(PromoPopupView)));
			Popup(PopupNamesType.TriggeredPromotion, FilledAsset("TriggeredPromoPopup", go =>
			{
				var view = go.GetComponent<TriggeredPromoPopupView>();
				Click(go.transform, "CloseButton", view.OnCloseButton);
				Click(go.transform, "PurchaseButton", view.OnPurchaseButton);
			}, typeof(TriggeredPromoPopupView)));
		}

		/// <summary>Gives the object a button whose click makes the call, as the scene or prefab file holds it.</summary>
		private static void ButtonTo(GameObject go, UnityAction call)
		{
			if (go.GetComponent<UnityEngine.UI.Graphic>() == null)
				go.AddComponent<UnityEngine.UI.Image>();
			UnityEventTools.AddPersistentListener((go.GetComponent<UnityEngine.UI.Button>() ?? go.AddComponent<UnityEngine.UI.Button>()).onClick, call);
		}

		/// <summary>A prefab asset with its components, its references that the file doesn't hold given placeholders, and what
		/// the file holds besides set by 'hold'.</summary>
		private static GameObject FilledAsset(string name, Action<GameObject> hold, params Type[] components)
		{
			return Engine.BuildAsset(() =>
			{
				GameObject go = Engine.Activate(Engine.Build(name, null, components));
				hold(go);
				return go;
			});
		}

		/// <summary>A prefab asset with its components, as the project's prefab file would hold it.</summary>
		private static GameObject Prefab(string name, params Type[] components)
		{
			return Engine.BuildAsset(() => Engine.Build(name, null, components));
		}

		/// <summary>Sets a serialized field as the scene file would hold it.</summary>
		private static void Set(object target, string field, object value)
		{
			Field(target.GetType(), field).SetValue(target, value);
		}

		/// <summary>The type's field of that name, its own or a base class's.</summary>
		private static FieldInfo Field(Type type, string field)
		{
			return type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) ?? Field(type.BaseType, field);
		}

		/// <summary>The first active object with that name, or that path from a root ("Root/Child"); "NAME#N" is the Nth of them
		/// (a list's rows share their names).</summary>
		public static GameObject Find(string nameOrPath)
		{
			int mark = nameOrPath.LastIndexOf('#');
			if (mark > 0 && int.TryParse(nameOrPath.Substring(mark + 1), out int nth))
				nameOrPath = nameOrPath.Substring(0, mark);
			else
				nth = 1;
			return Engine.Objects.Where(go => go.activeInHierarchy && (go.name == nameOrPath || Path(go.transform) == nameOrPath)).Skip(nth - 1).FirstOrDefault();
		}

		/// <summary>Writes the active objects of the loaded scenes as a tree, each with its text.</summary>
		public static void Show(TextWriter writer)
		{
			writer.WriteLine("[Scene " + Engine.ActiveScene + " " + Engine.SceneName(Engine.ActiveScene) + "]");
			foreach (GameObject root in Engine.Objects.Where(go => go.transform.parent == null && go.activeInHierarchy))
				Show(writer, root.transform, 1);
		}

		private static void Show(TextWriter writer, Transform t, int depth)
		{
			string text = string.Join(" | ", t.gameObject.GetComponents<Component>()
				.Select(c => c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public)?.GetValue(c) as string)
				.Where(s => !string.IsNullOrEmpty(s)));
			writer.WriteLine(new string(' ', depth * 2) + t.name + (text.Length > 0 ? ": \"" + text + "\"" : ""));
			foreach (Transform child in t)
				if (child.gameObject.activeSelf)
					Show(writer, child, depth + 1);
		}

		private static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
