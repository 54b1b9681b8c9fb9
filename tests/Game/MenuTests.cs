using I2.Loc;
using MideRel;
using MideRel.SaveManger;
using PirateKings.Framework.Mediators;
using PirateKings.GUI.MainMenu;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Job 27, the main menu and its settings: sound, language and credits.</summary>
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
			Assert.True(GameSession.Tap("MusicButton", () => Host.Scenes.Find("MusicMuted") == null));

			string key = JellyServiceLocator.CkmClient.SecretKey;
			Assert.True(GameSession.Tap("LanguageButton", () => _session.Server.Find(p => p.Key == key).Language == "es"), "the server never heard of the language");
			Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
			Assert.True(GameSession.Tap("LanguageButton", () => _session.Server.Find(p => p.Key == key).Language == "en"));

			Assert.True(GameSession.Tap("CreditsButton", () => PopupTests.Opened<CreditsPopupMediator>("CreditsPopup(Clone)")), "no credits");
			Assert.Equal(key, GameSession.Find("PlayerSecretKey").GetComponent<UnityEngine.UI.InputField>().text);
			Assert.True(GameSession.Tap(PopupTests.Layer + "CreditsPopup(Clone)/CloseButton", () => Host.Scenes.Find("CreditsPopup(Clone)") == null));

			Assert.True(GameSession.Tap("SettingsBackButton", () => menu.CurrentState == MainMenuState.SideMenuOpened));
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.Closed));
		}
	}
}
