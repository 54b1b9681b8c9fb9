using System.Linq;
using MideRel;
using PirateKings.Assets.Scripts.GUI.Store;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Job 23, the premium store and purchases through the billing stand-in.</summary>
	[Collection("Game")]
	public class PremiumStoreTests
	{
		private const string CashItem = "GameplayContext/TopWoodBarView/_contentContainer/PremiumStore(Clone)/_cashItemsContainer/PremiumStoreItem(Clone)";
		private const string TriggeredPromotion = "PopupContext/PopupManager/PopupLayer/TriggeredPromoPopup(Clone)";

		private readonly GameSession _session;

		public PremiumStoreTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void AnUnpaidPurchaseGrantsNothingAndOffersTheSaleAPaidOnesReceiptReachesTheServerAndAddsTheCash()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			Assert.True(GameSession.Tap("SideMenuTab", () => JellyServiceLocator.MainMenuInterface.IsMenuOpened));
			Assert.True(GameSession.Tap("BuyCashSpinsButton", () => Host.Scenes.Find(CashItem) != null));
			Engine.Run(2f);
			Assert.Equal(new[] { "1,000,000", "5,000,000", "20,000,000" }, Host.Scenes.Find(CashItem).transform.parent.GetComponentsInChildren<PremiumStoreItemNew>()
				.Select(item => item.transform.Find("_amountText").GetComponent<TextMeshProUGUI>().text));

			var pirate = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
			long cash = pirate.Cash;
			Assert.True(GameSession.Tap(CashItem, () => Host.Scenes.Find(TriggeredPromotion) != null));
			Assert.Equal(cash, pirate.Cash);
			Engine.Run(1f);
			Assert.True(GameSession.Tap(TriggeredPromotion + "/CloseButton", () => Host.Scenes.Find(TriggeredPromotion) == null));

			GoogleIAB.StandInPaid = true;
			try
			{
				Assert.True(GameSession.Tap(CashItem, () => pirate.Cash == cash + 1000000 && JellyServiceLocator.CkmClient.LatestPlayerImage.Cash == pirate.Cash));
			}
			finally
			{
				GoogleIAB.StandInPaid = false;
			}
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find(CashItem) == null, 10f), "the store stayed open");
		}
	}
}
