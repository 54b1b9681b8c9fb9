using MideRel;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The promotions: the popups that the server gives at login and the promotional nav button.</summary>
	[Collection("Game")]
	public class PromotionTests
	{
		private const string PromoPopup = "PopupContext/PopupManager/PopupLayer/PromoPopup(Clone)";

		public const string TournamentPopup = "PopupContext/PopupManager/PopupLayer/TournamentPopup(Clone)";

		private readonly GameSession _session;

		public PromotionTests(GameSession session)
		{
			_session = session;
		}

		/// <summary>Ends the wheel tutorial the way a player does, if it still runs: the spins run out on a spin, the tutorial's
		/// end popup shows and its claim button is touched.</summary>
		internal static void EndTutorial(GameSession session)
		{
			if (!TutorialManager.Instance.InTutorial)
			{
				return;
			}
			GameSession.WaitForWheel();
			session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey).Spins = JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find(PopupTests.Layer + "TutorialEndPopup(Clone)/ClaimButton") != null, 10f), "no tutorial end popup");
			Engine.Run(1f);
			Assert.True(GameSession.Tap(PopupTests.Layer + "TutorialEndPopup(Clone)/ClaimButton", () => !TutorialManager.Instance.InTutorial));
		}

		/// <summary>Closes the promotions that show (the queued ones follow each other), as the player touches their close button.</summary>
		internal static void ClosePromotions()
		{
			while (Engine.RunUntil(() => Host.Scenes.Find(PromoPopup) != null, 3f))
			{
				Engine.Run(1.5f);
				GameObject popup = Host.Scenes.Find(PromoPopup);
				if (popup != null)
					Assert.True(GameSession.Tap(PromoPopup + "/_closeButton", () => popup == null));
			}
		}

		[Fact]
		public void TheNavButtonShowsThePromotionWhoseButtonOpensIt()
		{
			EndTutorial(_session);
			ClosePromotions();
			Assert.True(GameSession.Tap("GameplayContext/PromoOrTournamentIcon/PromotionalNavButton(Clone)/_promoIconButton", () => Host.Scenes.Find(PromoPopup) != null));
			Engine.Run(1.5f);
			Assert.True(GameSession.Tap(PromoPopup + "/_button", () => Host.Scenes.Find(TournamentPopup) != null && Host.Scenes.Find(PromoPopup) == null));
			Engine.Run(1f);
			Assert.True(GameSession.Tap(TournamentPopup + "/CloseButton", () => Host.Scenes.Find(TournamentPopup) == null));
		}
	}
}
