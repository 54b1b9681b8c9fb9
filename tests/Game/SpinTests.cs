using System.Linq;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Framework.Services;
using PirateKings.GUI.MainMenu;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The spin and its auto spin, and the HUD that follows it.</summary>
	[Collection("Game")]
	public class SpinTests
	{
		private readonly GameSession _session;

		public SpinTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void ATapOnTheSpinButtonSpendsTheBetAndTheHudFollowsTheServersAnswer()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			int spins = client.LatestPlayerImage.Spins;
			int cost = JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
			int totalSpins = client.LatestPlayerImage.TotalSpins;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Engine.Run(3f);
			Assert.Equal(totalSpins + 1, _session.Server.Find(p => p.Key == client.SecretKey).TotalSpins);
			Assert.Equal(_session.Server.Find(p => p.Key == client.SecretKey).Cash, client.LatestPlayerImage.Cash);
			Assert.Equal(spins - cost, client.LatestPlayerImage.Spins);
			Assert.Equal(client.LatestPlayerImage.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);
		}

		[Fact]
		public void WithNoSpinsLeftTheTutorialEndsAndATapOpensTheOutOfSpinsPopup()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			var pirate = _session.Server.Find(p => p.Key == client.SecretKey);
			if (TutorialManager.Instance.InTutorial)
			{
				// The tutorial's last spin ends it; its prize is claimed.
				pirate.Spins = 1;
				GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find("TutorialEndPopup(Clone)") != null, 10f), "no tutorial end popup");
				Assert.True(GameSession.Tap("PopupContext/PopupManager/PopupLayer/TutorialEndPopup(Clone)/ClaimButton", () => TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.Ended));
				PromotionTests.ClosePromotions();
				GameSession.WaitForWheel();
			}

			pirate.Spins = 0;
			Assert.True(GameSession.Tap("GameplayContext/Button", () => Host.Scenes.Find("OutOfSpinsPopup") != null));
			Assert.Equal(0, client.LatestPlayerImage.Spins);
			Assert.NotEmpty(GameSession.Find("OutOfSpinsPopup").transform.Find("BuySpinsButton/Price").GetComponent<UnityEngine.UI.Text>().text);
			pirate.Spins = 50;
			Engine.Run(1f);
			Assert.True(GameSession.Tap("OutOfSpinsCloseButton", () => !GameSession.Find("MessagePopup").GetComponent<MessagePopup>().IsOpen));

			// The funnel offers a video for a free chest; the player closes the offer.
			Assert.True(Engine.RunUntil(() => PopupTests.Opened<WatchVideoPopupMediator>("WatchVideoPopup(Clone)"), 10f), "no video offer");
			Assert.True(GameSession.Tap(PopupTests.Layer + "WatchVideoPopup(Clone)/CloseButton", () => Host.Scenes.Find("WatchVideoPopup(Clone)") == null));

			// The funnel goes on to the Facebook connect offer; the player declines with its close button and the funnel ends.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FacebookConnect>()?.IsOpen == true, 10f), "no Facebook connect offer");
			Engine.Run(1f);
			Assert.True(GameSession.Tap("GUIManager/_facebookConnect/CloseButton", () => !UnityEngine.Object.FindObjectOfType<FacebookConnect>().IsOpen), "the Facebook connect offer never closed");
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("_facebookConnect") == null, 5f), "the Facebook connect offer stayed on screen");
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.AndroidInput.IsExitPopupEnabled, 10f), "the out-of-spins funnel never ended");
		}

		/// <summary>Ends the tutorial and brings the player to the second island, where bets and auto spin open.</summary>
		private Pirate OnTheSecondIsland()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			Pirate pirate = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
			if (pirate.Level < 2)
			{
				// The player still on the first island sees the bets locked, and completes it.
				Assert.Null(Host.Scenes.Find("_decreaseBetButton"));
				new IslandTests(_session).CompleteIsland();
				IslandTests.BackToTheWheel();
			}
			return pirate;
		}

		[Fact]
		public void OnTheSecondIslandTheBetButtonsRaiseAndLowerTheBetThatTheSpinSpends()
		{
			Pirate pirate = OnTheSecondIsland();
			var bets = JellyServiceLocator.WheelBetsController;
			int bet = bets.CurrentBetMultiplier;
			Assert.True(GameSession.Tap("_increaseBetButton", () => bets.CurrentBetMultiplier != bet), "the bet never changed");
			int raised = bets.CurrentBetMultiplier;
			Assert.Equal(raised.ToString(), GameSession.Find("_betValueLabel").GetComponent<TMPro.TextMeshPro>().text);
			pirate.Spins = 50;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.Equal(50 - raised, pirate.Spins);
			GameSession.WaitForWheel();
			Assert.True(GameSession.Tap("_decreaseBetButton", () => bets.CurrentBetMultiplier == bet), "the bet never went back");
			Assert.Equal(bet.ToString(), GameSession.Find("_betValueLabel").GetComponent<TMPro.TextMeshPro>().text);
		}

		[Fact]
		public void AHeldSpinButtonStartsAutoSpinWhichSpinsOnUntilATouchOnItsVignette()
		{
			Pirate pirate = OnTheSecondIsland();
			var autoSpin = JellyServiceLocator.AutoSpinController;

			// The player switches auto spin on in the settings.
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("SettingsButton", () => menu.CurrentState == MainMenuState.SettingsOpened), "the settings never opened");
			if (!autoSpin.IsAutoSpinActive)
				Assert.True(GameSession.Tap("AutoSpinToggle", () => autoSpin.IsAutoSpinActive));
			Assert.True(GameSession.Tap("SettingsBackButton", () => menu.CurrentState == MainMenuState.SideMenuOpened));
			Assert.True(GameSession.Tap("SideMenuTab", () => menu.CurrentState == MainMenuState.Closed));
			GameSession.WaitForWheel();

			// Held past its ignition, the button spins on with no other touch: the steal that it lands is played first, then it
			// spins on until the vignette is touched.
			pirate.Spins = 50;
			var wheel = (Wheel)JellySingletonHolder<IWheel, Wheel>.Instance;
			wheel.Cheat = StealTests.StealSlot;
			Pointer.Press(Host.Scenes.Find("GameplayContext/Button"));
			Engine.Run(autoSpin.FullIgnitionTimeSecs + 0.5f);
			Pointer.Release();
			Assert.True(Engine.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal && Host.Scenes.Find("StealButton1") != null, 30f), "no spots to dig");
			wheel.Cheat = GameSession.CashSlot;
			int totalSpins = pirate.TotalSpins;
			Engine.Run(3f);
			Assert.Equal(totalSpins, pirate.TotalSpins);
			Assert.True(GameSession.Tap("StealButton1", () => pirate.TotalSpins >= totalSpins + 2, 60f), "the spins never went on after the steal");
			Assert.True(GameSession.Tap("AutoSpinVignette", () => !autoSpin.IsAutoSpinRunning));
			GameSession.WaitForWheel();
			totalSpins = pirate.TotalSpins;
			Engine.Run(3f);
			wheel.Cheat = -1;
			Assert.Equal(totalSpins, pirate.TotalSpins);
			pirate.Spins = 50;
		}
	}
}
