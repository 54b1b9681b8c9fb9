using System.Linq;
using Assets.Scripts.GUI.Side_Menu;
using GooglePlayGames;
using PirateKings.Framework.Mediators;
using PirateKings.GUI.MainMenu;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Statistics and achievements.</summary>
	[Collection("Game")]
	public class StatisticsTests
	{
		[Fact]
		public void TheStatisticsButtonShowsTheServersStatisticsInTheStatisticsPopup()
		{
			GameSession.WaitForWheel();
			Assert.True(GameSession.Tap("StatisticsButton", () => Host.Scenes.Find("StatisticsPopup(Clone)") != null), "no statistics popup");
			Engine.Run(0.5f);
			Statistics statistics = StatisticsManager.Instance.StatisticsData;
			Transform popup = Host.Scenes.Find("StatisticsPopup(Clone)").transform;
			Assert.Equal("$" + statistics.GlobalCashSum.ToString("N0"), popup.Find("_globalCashSumText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(statistics.TotalSlotSpins.ToString(), popup.Find("_totalSlotSpinsText").GetComponent<UnityEngine.UI.Text>().text);
			Pointer.Tap(popup.Find("CloseButton").gameObject);
			Assert.True(Engine.RunUntil( () => Host.Scenes.Find("StatisticsPopup(Clone)") == null, 5f), "the statistics never closed");
		}

		[Fact]
		public void WatchingTheCreditsReportsItsAchievementToTheSignedInGamesService()
		{
			GameSession.WaitForWheel();
			PlayGamesPlatform.StandInPlayerId = "g-player";
			GameCenterManager.Initialize();
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("SettingsButton", () => menu.CurrentState == MainMenuState.SettingsOpened), "the settings never opened");
			Assert.True(GameSession.Tap("CreditsButton", () => Achievements().Any(a => a.id.StartsWith("THANKS_GIVER") && a.completed), 5f), "no achievement reported");
			Assert.True(Engine.RunUntil(() => PopupTests.Opened<CreditsPopupMediator>("CreditsPopup(Clone)"), 5f), "no credits");
			Assert.True(GameSession.Tap(PopupTests.Layer + "CreditsPopup(Clone)/CloseButton", () => Host.Scenes.Find("CreditsPopup(Clone)") == null));
			Assert.True(GameSession.Tap("SettingsBackButton", () => menu.CurrentState == MainMenuState.SideMenuOpened));
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.Closed));
		}

		private static IAchievement[] Achievements()
		{
			IAchievement[] loaded = null;
			Social.Active.LoadAchievements(achievements => loaded = achievements);
			return loaded;
		}
	}
}
