using System;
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
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.MainMenu;
using PirateKings.Input;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Debug.AdminPanel.MainScene;
using PirateKings.Debug.AdminPanel.PreloginScene;
using MideRel.Misc;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.StandIn;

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
			GameObject mapPopup = Engine.Build("IslandMapPopup", Find("GUIManager").transform, typeof(IslandMapPopup));
			mapPopup.SetActive(false);
			mapPopup.GetComponent<IslandMapPopup>().IslandMap = Engine.Build("IslandMap", mapPopup.transform, typeof(IslandMap)).GetComponent<IslandMap>();
			// The top bar's shield icons: one shows for each shield the player holds.
			Transform shieldDisplay = Engine.Build("ShieldDisplay", Find("TopRightMenu").transform).transform;
			Find("GUIManager").GetComponent<GUIManager>().Shields = Enumerable.Range(1, 3).Select(i => Engine.Build("Shield" + i, shieldDisplay)).ToArray();
			GameObject firstTimeMessage = Engine.Build("FirstTimeMessage", Find("GUIManager").transform, typeof(FirstTimeMessage));
			firstTimeMessage.SetActive(false);
			GameObject slotMachine = Find("SlotMachine");
			Engine.Build("CoinStack", slotMachine.transform, typeof(CoinStacks), typeof(BoxCollider)).GetComponent<CoinStacks>().CoinPrefab = Prefab("CoinPrefab", typeof(Coin));
			GameObject gameplay = Engine.Build("GameplayContext", null, typeof(GameplayContextView), typeof(Canvas));
			gameplay.GetComponent<GameplayContextView>().PowerupSpritesConfig = Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>()
				.Select(type => new PowerUpTypeToSprite { Type = type }).ToArray();
			foreach (Type view in new[] { typeof(MainMenuController), typeof(TopWoodBarView), typeof(PirateKingWheelView), typeof(PirateKingsSpinBetControlsView),
				typeof(Button), typeof(IslandShop), typeof(MainMenuView), typeof(PlayerResourcesStatusBarView) })
				Engine.Build(view.Name, gameplay.transform, view);
			Set(Find("IslandShop").GetComponent<IslandShop>(), "_items", Enum.GetValues(typeof(IslandItemType)).Cast<IslandItemType>()
				.Select(type => Engine.Build(type + "ShopItem", Find("IslandShop").transform, typeof(IslandShopItem)).GetComponent<IslandShopItem>()).ToArray());
			// The spin button's release animation sends the spin at its end.
			var release = new AnimationClip { name = "ButtonRelease", length = 0.3f };
			release.AddEvent(new AnimationEvent { functionName = "OnAnimationButtonPress", time = 0.3f });
			Find("Button").GetComponent<Animation>().AddClip(release, release.name);
			Set(Find("Wheel").GetComponent<Wheel>(), "_button", Find("Button").GetComponent<Button>());
			Set(Find("Button").GetComponent<Button>(), "_buttonAnimator", Animator(Find("Button"), "Show", "show_button_end", "Hide", "hide_button_end"));
			BetButtons(Find("PirateKingsSpinBetControlsView").transform);
			WheelSegments(Find("PirateKingWheelView").GetComponent<PirateKingWheelView>(), Find("Wheel").GetComponent<Wheel>());
			foreach (Type manager in new[] { typeof(OtherPlayerIslandManager), typeof(PowerupFxManager), typeof(AttackFxManager), typeof(StealFxManager),
				typeof(PremiumStoreFxManager), typeof(TournamentsFxManager) })
				Engine.Build(manager.Name, gameplay.transform, manager);
			DevelopmentObjects();
			MainMenu(gameplay, Find("MainMenuController").GetComponent<MainMenuController>());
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

		/// <summary>The side menu as the scene file holds it: its tab and settings buttons, and the settings page with its back,
		/// credits and language buttons, the sound buttons and sliders and the notification toggles.</summary>
		private static void MainMenu(GameObject gameplay, MainMenuController controller)
		{
			var menu = Engine.Build("SideMenu", gameplay.transform, typeof(MainMenuSideMenuButtonHandlers)).GetComponent<MainMenuSideMenuButtonHandlers>();
			Click(menu, "SideMenuTab", menu.OnSlideRightSideMenuClick);
			Click(menu, "SettingsButton", menu.OnSettingsButtonClick);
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
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<UnityEngine.UI.Slider>(sound, "_musicVolumeSlider", "MusicSlider", true).onValueChanged, sound.OnMusicVolumeSliderValueChanged);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Part<UnityEngine.UI.Slider>(sound, "_effectsVolumeSlider", "EffectsSlider", true).onValueChanged, sound.OnEfectsVolumeSliderValueChanged);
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
			var rating = Part<RatingPopup>(message, "_ratingPopup", "RatingPopup", true);
			Part<Text>(rating, "TitleText", "Title", true).text = "Enjoying Pirate Kings?";
			var stars = Part<StarsRating>(Part<RectTransform>(rating, "RatingScreen", "RatingScreen", true), null, "Stars", true);
			Set(rating, "_ratingStars", stars);
			stars.Stars = Enumerable.Range(1, 5).Select(i => Engine.Build("Filled", Engine.Build("Star" + i, stars.transform).transform).transform.parent).ToArray();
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

		/// <summary>A button that calls the method when clicked, as the file's persistent listener does.</summary>
		private static GameObject Click(Component parent, string name, UnityEngine.Events.UnityAction call)
		{
			var button = Engine.Build(name, parent.transform, typeof(Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
			UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, call);
			return button.gameObject;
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

		/// <summary>The wheel's twelve segments, each a view of its segment and of its bet, held by the wheel and its view.</summary>
		private static void WheelSegments(PirateKingWheelView view, Wheel wheel)
		{
			GameObject[] segments = Enumerable.Range(1, 12)
				.Select(i => Engine.Build("Segment" + i, view.transform, typeof(WheelSegmentView), typeof(WheelBetSegmentView))).ToArray();
			Set(view, "_wheelSegments", segments);
			Set(wheel, "_segmentObjects", segments);
		}

		/// <summary>The bet controls' plus and minus buttons, touched through the project's input.</summary>
		private static void BetButtons(Transform controls)
		{
			foreach (string button in new[] { "_increaseBetButton", "_decreaseBetButton" })
				Animator(Engine.Build(button, controls, typeof(PirateKingsSpinBetButton), typeof(BoxCollider)), "PressButton", "ButtonPressed", "UnlockButton", "ButtonUnlocked");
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
			// The text message shows as its animator fades it in from clear.
			Part<Text>(manager.GetComponent<PopupManagerView>(), "_textMessageText", "TextMessage", true).color = new Color(1f, 1f, 1f, 0f);
			GameObject indicators = Engine.Build("GameIndicatorsContext", null, typeof(GameIndicatorsContextView));
			Engine.Build("GameIndicators", indicators.transform, typeof(GameIndicatorsView));
			Engine.Build("PowerupContext", null, typeof(PowerupContextView));
			Engine.Build("ClaimGiftsTopBarContentContext", null, typeof(ClaimGiftsTopBarContentContextView));
			Engine.Build("PowerupsIndicator", null, typeof(PowerupsIndicatorView));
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

		/// <summary>The first active object with that name, or that path from a root ("Root/Child").</summary>
		public static GameObject Find(string nameOrPath)
		{
			return Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && (go.name == nameOrPath || Path(go.transform) == nameOrPath));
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
