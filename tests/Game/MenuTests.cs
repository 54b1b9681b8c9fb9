using System.Reflection;
using I2.Loc;
using MideRel;
using MideRel.SaveManger;
using PirateKings.Framework.Mediators;
using PirateKings.GUI.MainMenu;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The main menu and its settings: sound, language and credits.</summary>
	[Collection("Game")]
	public class MenuTests
	{
		private readonly GameSession _session;

		public MenuTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void TheSettingsPageMutesTheMusicChangesTheLanguageAndOpensTheCredits()
		{
			GameSession.WaitForWheel();
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("SettingsButton", () => menu.CurrentState == MainMenuState.SettingsOpened), "the settings never opened");

			Assert.True(GameSession.Tap("MusicButton", () => Host.Scenes.Find("MusicMuted") != null));
			Assert.Equal(0f, JellySingletonHolder<AudioManager, AudioManager>.Instance.MusicVolume);
			Assert.Equal(0f, JellySaveManager.Load("MusicVolume", 1f));
			Assert.True(GameSession.Tap("EffectsButton", () => Host.Scenes.Find("EffectsMuted") != null));

			string key = JellyServiceLocator.CkmClient.SecretKey;
			Assert.True(GameSession.Tap("LanguageButton", () => _session.Server.Find(p => p.Key == key).Language == "es"), "the server never heard of the language");
			Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);

			// The game starts again, a new process: the I2 plug-in has its language to load, and the settings page shows the saved
			// sound muted; a tap restores each sound, and one tap on the language gives English.
			typeof(LocalizationManager).GetField("_currentLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Engine.Reset();
			Host.Scenes.Register();
			Engine.LoadScene(0, false);
			Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 3 && Host.Scenes.Find("MainMenuView") != null, 60f), "the game never started again");
			Engine.Run(2f);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("SettingsButton", () => menu.CurrentState == MainMenuState.SettingsOpened), "the settings never opened");
			Assert.NotNull(Host.Scenes.Find("MusicMuted"));
			Assert.NotNull(Host.Scenes.Find("EffectsMuted"));
			Assert.True(GameSession.Tap("MusicButton", () => Host.Scenes.Find("MusicMuted") == null), "the music was never restored");
			Assert.True(JellySingletonHolder<AudioManager, AudioManager>.Instance.MusicVolume > 0f);
			Assert.True(GameSession.Tap("EffectsButton", () => Host.Scenes.Find("EffectsMuted") == null), "the effects were never restored");
			Assert.True(GameSession.Tap("LanguageButton", () => _session.Server.Find(p => p.Key == key).Language == "en"), "one tap didn't give English");

			Assert.True(GameSession.Tap("CreditsButton", () => PopupTests.Opened<CreditsPopupMediator>("CreditsPopup(Clone)")), "no credits");
			Assert.Equal(key, GameSession.Find("PlayerSecretKey").GetComponent<UnityEngine.UI.InputField>().text);
			Assert.True(GameSession.Tap(PopupTests.Layer + "CreditsPopup(Clone)/CloseButton", () => Host.Scenes.Find("CreditsPopup(Clone)") == null));

			Assert.True(GameSession.Tap("SettingsBackButton", () => menu.CurrentState == MainMenuState.SideMenuOpened));
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.Closed));
		}

		[Fact]
		public void ATransitionWhileTheSideMenuSlidesOpenWaitsForItAndClosesIt()
		{
			PromotionTests.EndTutorial(_session);
			GameSession.WaitForWheel();
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			UnityEngine.StandIn.Pointer.Tap(Host.Scenes.Find("SideMenuTab"));
			Engine.Run(0.1f);
			bool transitioned = false;
			JellyServiceLocator.CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None, () => transitioned = true));
			Assert.True(Engine.RunUntil(() => transitioned && menu.CurrentState == MainMenuState.Closed, 10f), "the transition never ended");
		}
	}
}
