using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.MainMenu;
using PirateKings.Input;
using PirateKings.StandIn.Server;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Reward videos and free chests.</summary>
	[Collection("Game")]
	public class RewardVideoTests
	{
		private readonly GameSession _session;

		public RewardVideoTests(GameSession session)
		{
			_session = session;
		}

		internal const string ChestClaim = PopupTests.Layer + "FreeChestPopup(Clone)/UiElements/ClaimButton";

		[Fact]
		public void TheWheelsFreeChestButtonPlaysAVideoToItsEndAndTheChestPaysTheServersPrize()
		{
			PromotionTests.EndTutorial(_session);
			CKMClient client = JellyServiceLocator.CkmClient;
			_session.Server.Find(p => p.Key == client.SecretKey).Spins = 3;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => GameSession.Find("NavFreeChestVideoButton").GetComponent<NavFreeChestVideoButtonView>().IsVisable, 5f), "no free chest offered");
			int videos = _session.Server.Find(p => p.Key == client.SecretKey).Videos;
			Assert.True(GameSession.Tap("FreeChestButton", () => Host.Scenes.Find(ChestClaim) != null, 20f), "no chest to claim");
			Assert.Equal(videos + 1, _session.Server.Find(p => p.Key == client.SecretKey).Videos);
			Assert.True(GameSession.Tap(ChestClaim, () => Host.Scenes.Find("FreeChestPopup(Clone)") == null, 10f), "the chest never closed");
			Engine.Run(2f);
			Assert.Equal(_session.Server.Find(p => p.Key == client.SecretKey).Cash, client.LatestPlayerImage.Cash);
			Assert.Equal(_session.Server.Find(p => p.Key == client.SecretKey).Spins, client.LatestPlayerImage.Spins);
			Assert.Equal(client.LatestPlayerImage.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);
		}

		[Fact]
		public void TheSideMenusFreeChestButtonPlaysAVideoWhoseChestIsClaimedOnce()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			Pirate pirate = _session.Server.Find(p => p.Key == client.SecretKey);
			int videos = pirate.Videos;
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("MenuFreeChestButton", () => Host.Scenes.Find(ChestClaim) != null, 20f), "no chest to claim");
			Assert.True(GameSession.Tap(ChestClaim, () => Host.Scenes.Find("FreeChestPopup(Clone)") == null, 10f), "the chest never closed");
			Engine.Run(2f);
			Assert.Equal(videos + 1, pirate.Videos);
			Assert.Equal(pirate.Cash, client.LatestPlayerImage.Cash);
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.Closed), "the side menu never closed");
		}

		[Fact]
		public void TheOutOfSpinsVideoOfferPaysSpinsThroughTheChest()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			int spins = _session.Server.Find(p => p.Key == client.SecretKey).Spins;
			JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.WatchVideo);
			Engine.Run(0.5f);
			Assert.True(GameSession.Tap("WatchButton", () => Host.Scenes.Find(ChestClaim) != null, 20f), "no chest to claim");
			Assert.Null(Host.Scenes.Find("WatchVideoPopup(Clone)"));
			Assert.True(GameSession.Tap(ChestClaim, () => Host.Scenes.Find("FreeChestPopup(Clone)") == null, 10f), "the chest never closed");
			Assert.True(_session.Server.Find(p => p.Key == client.SecretKey).Spins > spins);
			Assert.Equal(_session.Server.Find(p => p.Key == client.SecretKey).Spins, client.LatestPlayerImage.Spins);
		}

		[Fact]
		public void WithNoVideoTheFreeChestButtonPlaysNothingAndClaimsNothing()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			IronSource.StandInVideoAvailable = false;
			try
			{
				int videos = _session.Server.Find(p => p.Key == client.SecretKey).Videos;
				InputMode input = JellyServiceLocator.InputManager.CurrentInputMode;
				GameSession.Tap("FreeChestButton", () => false, 4f);
				Assert.Equal(videos, _session.Server.Find(p => p.Key == client.SecretKey).Videos);
				Assert.Null(Host.Scenes.Find("FreeChestPopup(Clone)"));
				Assert.Equal(input, JellyServiceLocator.InputManager.CurrentInputMode);
			}
			finally
			{
				IronSource.StandInVideoAvailable = true;
			}
		}
	}
}
