using System.Linq;
using MideRel;
using PirateKings.Input;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The steal: the wheel's steal segment, the spots to dig, the cash found and the hint video.</summary>
	[Collection("Game")]
	public class StealTests
	{
		internal const int StealSlot = 5;
		private readonly GameSession _session;

		public StealTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void ATapOnASpotDigsTheServersAmountFromItsOwnerAndTheCashFollows()
		{
			Pirate me = SpinToSteal();
			Pirate victim = _session.Server.Find(p => p.Id == me.StealIslands[1]);
			long cash = me.Cash;
			long victimCash = victim.Cash;

			Assert.True(GameSession.Tap("StealButton2", () => Host.Scenes.Find("StealActionPopup") != null, 30f), "no steal result");

			long stolen = victimCash - victim.Cash;
			Assert.True(stolen > 0);
			Assert.Equal(cash + stolen, me.Cash);
			Assert.Equal(me.Cash, JellyServiceLocator.CkmClient.LatestPlayerImage.Cash);
			Assert.Equal(victim.Name + " " + stolen.ToString("N0"), Host.Scenes.Find("StealActionPopup").transform.Find("_messageText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Engine.RunUntil(() => GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text == me.Cash.ToString("N0"), 5f), "the HUD's cash never followed");
			GameSession.WaitForWheel();
		}

		[Fact]
		public void TheHintVideoTakesAwayASpotThatIsNotTheCashKings()
		{
			Pirate me = SpinToSteal();
			// A player past the tutorial gets the offer with the spots; a player in it gets it here the same way.
			if (TutorialManager.Instance.InTutorial)
			{
				JellyServiceLocator.ActionPopupManager.Show(new BaseActionPopupData(ActionQueueType.RvSteal, null, null, 0L, 0f, 4f));
			}

			Assert.True(GameSession.Tap("PopupContext/ActionPopupManager/RvStealPopup/WatchVideoButton", () => Enumerable.Range(1, 3).Count(i => Host.Scenes.Find("StealButton" + i) != null) == 2, 20f), "no spot was taken away");
			Assert.NotNull(Host.Scenes.Find("StealButton" + (me.StealKing + 1)));
			Assert.Equal(1, me.StealHints);
			GameSession.Tap("StealButton" + (me.StealKing + 1), () => Host.Scenes.Find("StealActionPopup") != null, 30f);
			GameSession.WaitForWheel();
		}

		/// <summary>Spins until the steal and waits for its spots.</summary>
		private Pirate SpinToSteal()
		{
			GameSession.WaitForWheel();
			Assert.True(Engine.RunUntil(() => !Host.Scenes.Find("GameplayContext/Button").GetComponent<Button>().IsSpinning, 5f));
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), StealSlot);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.GuiOnly && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal
				&& Enumerable.Range(1, 3).All(i => Host.Scenes.Find("StealButton" + i) != null), 30f), "no spots to dig");
			return _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
		}
	}
}
