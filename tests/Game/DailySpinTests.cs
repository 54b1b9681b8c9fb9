using MideRel;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The daily spin.</summary>
	[Collection("Game")]
	public class DailySpinTests
	{
		private readonly GameSession _session;

		public DailySpinTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void ASwipeUpOpensTheDailySpinWhereATapDropsTheFreeCoinTheHudFollowsThePrizeAndTheSeventhFreeSpinOpensTheChest()
		{
			PromotionTests.EndTutorial(_session);
			CKMClient client = JellyServiceLocator.CkmClient;
			var me = _session.Server.Find(p => p.Key == client.SecretKey);
			me.FreeSlotSpins = LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount - 1;
			Pointer.Swipe(new Vector2(0.5f, 0.1f), new Vector2(0.5f, 0.6f));
			Assert.True(Engine.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine && !TransitionManager.Instance.IsTransitioning, 10f), "no daily spin");
			Assert.True(SlotMachine.Instance.FreeCoin.gameObject.activeInHierarchy);
			int slotSpins = me.Stats.Value<int>("TotalSlotSpins");
			Assert.True(GameSession.Tap("SpinButton", () => me.Stats.Value<int>("TotalSlotSpins") > slotSpins && !SlotMachine.Instance.IsSpinning, 30f), "the slot machine never spun");
			Assert.False(SlotMachine.Instance.HasFreeCoin);
			Assert.Equal(me.Cash, client.LatestPlayerImage.Cash);
			Assert.Equal(client.LatestPlayerImage.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);

			Assert.True(TreasureChest.Instance.IsReady);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All, 10f), "the slot machine never gave the input back");
			// The server refuses the chest (it no longer counts the free spins): the chest zooms back out, still locked.
			me.FreeSlotSpins = 0;
			Assert.True(GameSession.Tap("TreasureChest", () => TreasureChest.Instance.CurrentState == TreasureChest.ChestState.BreakingLock, 10f), "the chest never zoomed in");
			for (int hit = 0; hit < 3; hit++)
				GameSession.Tap("Lock", () => false, 0.3f);
			Assert.True(Engine.RunUntil(() => TreasureChest.Instance.CurrentState == TreasureChest.ChestState.NoInteraction && !TreasureChest.Instance.IsZoomedIn
				&& JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All, 10f), "the refused chest stayed zoomed in");
			me.FreeSlotSpins = LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount;
			Assert.True(GameSession.Tap("TreasureChest", () => TreasureChest.Instance.CurrentState == TreasureChest.ChestState.BreakingLock, 10f), "the chest never zoomed in");
			for (int hit = 0; hit < 3; hit++)
				GameSession.Tap("Lock", () => false, 0.3f);
			Assert.True(Engine.RunUntil(() => me.Stats.Value<int>("TimesChestUnlocked") == 1 && !TreasureChest.Instance.IsZoomedIn, 10f), "the chest never opened");
			Assert.True(Engine.RunUntil(() => GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text == me.Cash.ToString("N0"), 5f), "the chest's cash never reached the top bar");
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All && !TransitionManager.Instance.IsTransitioning, 10f));
			Pointer.Swipe(new Vector2(0.5f, 0.9f), new Vector2(0.5f, 0.3f));
			GameSession.WaitForWheel();
		}
	}
}
