using MideRel;
using PirateKings.Framework.Signals.Tutorial;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Job 12, the daily spin.</summary>
	[Collection("Game")]
	public class DailySpinTests
	{
		private readonly GameSession _session;

		public DailySpinTests(GameSession session)
		{
			_session = session;
		}

		/// <summary>Claims the tutorial's end, as the tutorial-end popup's button does, so that the player moves freely.</summary>
		internal static void EndTutorial()
		{
			GameSession.WaitForWheel();
			if (TutorialManager.Instance.InTutorial)
			{
				JellyServiceLocator.GetSignal<ClaimEndTutorialRewardSignal>().Dispatch();
				Assert.True(Engine.RunUntil(() => !TutorialManager.Instance.InTutorial, 20f), "the tutorial never ended");
				GameSession.WaitForWheel();
			}
		}

		[Fact]
		public void ASwipeUpOpensTheDailySpinWhereATapDropsTheFreeCoinAndTheHudFollowsThePrize()
		{
			EndTutorial();
			CKMClient client = JellyServiceLocator.CkmClient;
			Pointer.Swipe(new Vector2(0.5f, 0.1f), new Vector2(0.5f, 0.6f));
			Assert.True(Engine.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine && !TransitionManager.Instance.IsTransitioning, 10f), "no daily spin");
			Assert.True(SlotMachine.Instance.FreeCoin.gameObject.activeInHierarchy);
			int slotSpins = _session.Server.Find(p => p.Key == client.SecretKey).Stats.Value<int>("TotalSlotSpins");
			Assert.True(GameSession.Tap("SpinButton", () => _session.Server.Find(p => p.Key == client.SecretKey).Stats.Value<int>("TotalSlotSpins") > slotSpins && !SlotMachine.Instance.IsSpinning, 30f), "the slot machine never spun");
			Assert.False(SlotMachine.Instance.HasFreeCoin);
			Assert.Equal(_session.Server.Find(p => p.Key == client.SecretKey).Cash, client.LatestPlayerImage.Cash);
			Assert.Equal(client.LatestPlayerImage.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);
		}
	}
}
