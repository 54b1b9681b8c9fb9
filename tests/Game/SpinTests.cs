using System.Linq;
using MideRel;
using PirateKings.Framework.Services;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Job 5, the spin, and job 28, the HUD that follows it.</summary>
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
				GameSession.WaitForWheel();
			}

			pirate.Spins = 0;
			Assert.True(GameSession.Tap("GameplayContext/Button", () => Host.Scenes.Find("OutOfSpinsPopup") != null));
			Assert.Equal(0, client.LatestPlayerImage.Spins);
			Assert.NotEmpty(GameSession.Find("OutOfSpinsPopup").transform.Find("BuySpinsButton/Price").GetComponent<UnityEngine.UI.Text>().text);
			pirate.Spins = 50;
			Engine.Run(1f);
			Assert.True(GameSession.Tap("OutOfSpinsCloseButton", () => !GameSession.Find("MessagePopup").GetComponent<MessagePopup>().IsOpen));

			// The funnel goes on to the Facebook connect offer; the player declines with the back key and the funnel ends.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FacebookConnect>()?.IsOpen == true, 10f), "no Facebook connect offer");
			Engine.Run(1f);
			Input.PressKey(KeyCode.Escape);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.AndroidInput.IsExitPopupEnabled, 10f), "the out-of-spins funnel never ended");
		}
	}
}
