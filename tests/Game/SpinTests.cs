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
	}
}
