using System.Linq;
using MideRel;
using PirateKings.Assets.Scripts.GUI.Store;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The premium store and purchases through the billing stand-in.</summary>
	[Collection("Game")]
	public class PremiumStoreTests
	{
		private const string Store = "GameplayContext/TopWoodBarView/_contentContainer/PremiumStore(Clone)";
		private const string CashItem = Store + "/_cashItemsContainer/PremiumStoreItem(Clone)";
		private const string TriggeredPromotion = "PopupContext/PopupManager/PopupLayer/TriggeredPromoPopup(Clone)";

		private readonly GameSession _session;

		public PremiumStoreTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void AnUnpaidPurchaseGrantsNothingAndOffersTheSalePaidTheSaleTheItemAndTheSpecialOfferGrantTheirOwnGoods()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			OpenStore();
			Assert.Equal(new[] { "1,000,000", "5,000,000", "20,000,000" }, Host.Scenes.Find(CashItem).transform.parent.GetComponentsInChildren<PremiumStoreItemNew>()
				.Select(item => item.transform.Find("_amountText").GetComponent<TextMeshProUGUI>().text));

			var pirate = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
			long cash = pirate.Cash;
			Assert.True(GameSession.Tap(CashItem, () => Host.Scenes.Find(TriggeredPromotion) != null));
			Assert.Equal(cash, pirate.Cash);
			Engine.Run(1f);

			GoogleIAB.StandInPaid = true;
			try
			{
				// The sale offered after the cancelled purchase grants its own amount.
				Assert.True(GameSession.Tap(TriggeredPromotion + "/PurchaseButton", () => pirate.Cash == cash + 5000000 && JellyServiceLocator.CkmClient.LatestPlayerImage.Cash == pirate.Cash));
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find(CashItem) == null, 10f), "the store stayed open");
				OpenStore();
				Assert.True(GameSession.Tap(CashItem, () => pirate.Cash == cash + 6000000 && JellyServiceLocator.CkmClient.LatestPlayerImage.Cash == pirate.Cash));
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find(CashItem) == null, 10f), "the store stayed open");

				// The special offer's purchase button buys its bundle.
				OpenStore();
				int spins = pirate.Spins;
				Assert.True(GameSession.Tap("_purchaseButton", () => pirate.Cash == cash + 6000000 + 1000000L * pirate.Level && pirate.Spins == spins + 100));
				// The store shows the bundle's cash as the login's offer holds it.
				long bundleCash = JellyServiceLocator.GetBootstrappedService<PirateKings.Assets.Scripts.Managers.ISpecialOfferBundleDataManager>().BundleItems
					.Single(item => item.Valuable == PirateKings.Framework.DataTypes.Store.PlayerResourceType.Cash).Amount;
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find(Store + "/_playerResourcesStatusBar/_cashAmountClaimText")?.GetComponent<TextMeshProUGUI>().text
					== string.Format("+{0:N0}", bundleCash), 10f), "the store never showed the bundle's cash");
			}
			finally
			{
				GoogleIAB.StandInPaid = false;
			}
			Engine.Run(10f);
			Assert.True(GameSession.Tap("RibbonButton", () => Host.Scenes.Find(CashItem) == null && Host.Scenes.Find(TriggeredPromotion) != null));
			Engine.Run(1f);
			Assert.True(GameSession.Tap(TriggeredPromotion + "/CloseButton", () => Host.Scenes.Find(TriggeredPromotion) == null));
		}

		private static void OpenStore()
		{
			Engine.Run(2f);
			Assert.True(GameSession.Tap("SideMenuTab", () => JellyServiceLocator.MainMenuInterface.IsMenuOpened));
			Assert.True(GameSession.Tap("BuyCashSpinsButton", () => Host.Scenes.Find(CashItem) != null));
			Engine.Run(2f);
		}
	}
}
