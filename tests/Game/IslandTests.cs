using System.Linq;
using Assets.Scripts.Web_Service;
using MideRel;
using Newtonsoft.Json.Linq;
using PirateKings.Assets.Scripts.GUI.IslandShop;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Building, repairing and completing the player's island, and the island shop's sale.</summary>
	[Collection("Game")]
	public class IslandTests
	{
		private readonly GameSession _session;

		public IslandTests(GameSession session)
		{
			_session = session;
		}

		private Pirate Me => _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);

		private static CKMClient Client => JellyServiceLocator.CkmClient;

		/// <summary>Touches the player's island to view it and opens the island shop, which asks the server for its sale and
		/// gets the island with it.</summary>
		private void OpenIslandShop()
		{
			PromotionTests.EndTutorial(_session);
			if (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView)
			{
				GameSession.WaitForWheel();
				Assert.True(GameSession.Tap("PlayerIsland", () => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView), "the island view never came");
			}
			if (!JellyServiceLocator.IslandShop.IsOpen)
			{
				// An island that changed on the server comes with the sale's answer and closes the shop; a second touch opens it.
				Assert.True(GameSession.Tap("ShopTab", () => !Client.IsCallingWebService));
				Engine.Run(1f);
			}
			if (!JellyServiceLocator.IslandShop.IsOpen)
			{
				Assert.True(GameSession.Tap("ShopTab", () => JellyServiceLocator.IslandShop.IsOpen && !Client.IsCallingWebService), "the shop never opened");
			}
		}

		/// <summary>Closes the shop and swipes from the player's island back to the wheel, where the other tests start.</summary>
		internal static void BackToTheWheel()
		{
			Assert.True(Engine.RunUntil(() => !TransitionManager.Instance.IsTransitioning && !Client.IsCallingWebService, 10f));
			if (JellyServiceLocator.IslandShop.IsOpen)
			{
				Assert.True(GameSession.Tap("ShopTab", () => !JellyServiceLocator.IslandShop.IsOpen));
			}
			Engine.Run(1f);
			Pointer.Swipe(new Vector2(0.2f, 0.5f), new Vector2(0.6f, 0.5f));
			GameSession.WaitForWheel();
		}

		/// <summary>Builds the player's last item and sails to the next island.</summary>
		internal void CompleteIsland()
		{
			SetIsland(new[] { 5, 5, 5, 5, 4 });
			OpenIslandShop();
			Me.Cash += 1000000;
			Assert.True(GameSession.Tap("ArtifactsShopItem", () => Host.Scenes.Find("FinishedIsland") != null), "the island never showed complete");
			int level = Me.Level;
			Assert.True(GameSession.Tap("FinishedIsland", () => IslandManager.Instance.PlayerIsland.CurrentLevel == level + 1 && !FinishIslandTreasure.Instance.IsPlaying, 60f), "the next island never came");
		}

		/// <summary>Sets the player's island on the server, each item's level and whether it is damaged, as attacks and builds leave it.</summary>
		private void SetIsland(int[] levels, int damaged = -1)
		{
			levels.CopyTo(Me.Items, 0);
			for (int i = 0; i < 5; i++)
				Me.Damaged[i] = i == damaged;
		}

		private static IslandShopItem ShopItem(IslandItemType type)
		{
			return GameSession.Find(type + "ShopItem").GetComponent<IslandShopItem>();
		}

		[Fact]
		public void BuildingTheLastItemAtItsShopPriceCompletesTheIslandAndItsMessageSailsToTheNextIsland()
		{
			SetIsland(new[] { 5, 5, 5, 5, 4 });
			OpenIslandShop();
			Me.Cash = 50000000;
			int level = Me.Level;
			long price = ShopItem(IslandItemType.Artifacts).Price;
			Assert.True(GameSession.Tap("ArtifactsShopItem", () => Me.Items[4] == 5), "the item was never built");
			Assert.Equal(50000000 - price, Me.Cash);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("FinishedIsland") != null, 10f), "the island never showed complete");
			Assert.Equal(5, IslandManager.Instance.PlayerIsland.Artifact.Level);
			Assert.Equal(Me.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);

			Assert.True(GameSession.Tap("FinishedIsland", () => IslandManager.Instance.PlayerIsland.CurrentLevel == level + 1 && !FinishIslandTreasure.Instance.IsPlaying, 60f), "the next island never came");
			Assert.Equal(level + 1, Me.Level);
			Assert.Equal(0, IslandManager.Instance.PlayerIsland.IslandObject.GetItemBalance());
			BackToTheWheel();
		}

		[Fact]
		public void AnItemBoughtWithoutTheCashIsRefusedWithTheOutOfCashAnswer()
		{
			SetIsland(new[] { 1, 2, 0, 0, 0 });
			OpenIslandShop();
			Me.Cash = 0;
			Assert.True(GameSession.Tap("ShipsShopItem", () => GUIManager.Instance.MessagePopup.IsOpen), "no out-of-cash answer");
			Assert.Equal(MessagePopup.PopupType.OutOfCash, GUIManager.Instance.MessagePopup.CurrentPopupType);
			Assert.Equal(0, Me.Items[2]);
			Assert.Equal(0, Client.LatestPlayerIslandImage.Ship.Level);
			Engine.Run(1f);
			Assert.True(GameSession.Tap("OutOfCashCloseButton", () => !GUIManager.Instance.MessagePopup.IsOpen), "the popup never closed");
			BackToTheWheel();
		}

		[Fact]
		public void AnItemRefusedForWantOfCashStillTakesTheNewsOfTheAttackThatDestroysIt()
		{
			SetIsland(new[] { 1, 2, 1, 0, 0 });
			OpenIslandShop();
			Me.Cash = 0;
			Me.Spins += JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
			Assert.True(GameSession.Tap("ShipsShopItem", () => GUIManager.Instance.MessagePopup.IsOpen), "no out-of-cash answer");
			Engine.Run(1f);
			Assert.True(GameSession.Tap("OutOfCashCloseButton", () => !GUIManager.Instance.MessagePopup.IsOpen), "the popup never closed");
			BackToTheWheel();

			// Two attacks of another pirate destroy the refused ship: the news of the next spin take it off the island.
			Me.Items[2] = 0;
			foreach (string result in new[] { "DamagedItem", "DestroyedItem" })
				Me.AddNews(new JObject { ["Type"] = "Attack", ["ByWhom"] = _session.Server.Find(p => p.Key != Me.Key).Simple("News"), ["AttackData"] = new JObject { ["Result"] = result, ["AttackedItem"] = "Ships" } });
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => IslandManager.Instance.PlayerIsland.Ship.Level == 0, 10f), "the destroyed ship never went");
		}

		[Fact]
		public void ADamagedItemsRepairButtonRepairsItForItsRepairPrice()
		{
			SetIsland(new[] { 1, 3, 0, 0, 0 }, 1);
			OpenIslandShop();
			Me.Cash = 10000000;
			long price = ShopItem(IslandItemType.Animals).Price;
			Assert.True(GameSession.Tap("RepairButton", () => !Me.Damaged[1]), "the item was never repaired");
			Assert.Equal(10000000 - price, Me.Cash);
			Assert.Equal(3, Me.Items[1]);
			Assert.True(Engine.RunUntil(() => IslandManager.Instance.PlayerIsland.Animal.CurrentState == ItemContainerBase.ItemState.Intact, 10f));
			BackToTheWheel();
		}

		[Fact]
		public void TheSaleItemShowsItsSalePriceAndTimeLeftAndBuyingItTakesTheSalePrice()
		{
			SetIsland(new[] { 2, 1, 3, 3, 3 });
			OpenIslandShop();
			Me.Cash = 10000000;
			IslandShopSaleItem sale = JellyServiceLocator.IslandShop.SaleManager.SaleData.Items.Single();
			IslandShopItem item = ShopItem(IslandItemType.Animals);
			Assert.Equal(("Animals", 1), (sale.ItemType, sale.ItemLevel));
			Assert.Equal(sale.Price, item.Price);
			Assert.True(sale.Price < IslandManager.GetItemPrice(Me.Level, IslandItemType.Animals, 2));
			StopWatch timeLeft = item.GetComponentInChildren<StopWatch>();
			Assert.InRange(timeLeft.RemainingSeconds, 1, sale.SaleDuration);
			Assert.Matches(@"^(\d+m )?\d+s$", timeLeft.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

			Assert.True(GameSession.Tap("AnimalsShopItem", () => Me.Items[1] == 2), "the sale item was never bought");
			Assert.Equal(10000000 - sale.Price, Me.Cash);
			Assert.True(Engine.RunUntil(() => item.Price == IslandManager.GetItemPrice(Me.Level, IslandItemType.Animals, 3), 10f), "the item kept its sale price");
			BackToTheWheel();
		}

		[Fact]
		public void ANewsEntryShowsTheIslandOfWhoDidItAndItsBackButtonReturnsToTheWheel()
		{
			Pirate attacker = _session.Server.Find(p => p.Key != Me.Key && p.Level > 0);
			Me.AddNews(new JObject { ["Type"] = "Attack", ["ByWhom"] = attacker.Simple("News"), ["AttackData"] = new JObject { ["Result"] = "DamagedItem", ["AttackedItem"] = "Ships" } });
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			// The side menu's news button shows the news menu.
			Assert.True(GameSession.Tap("SideMenuTab", () => JellyServiceLocator.MainMenuInterface.IsMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("NewsButton", () => Host.Scenes.Find("News1") != null && TopMenu.Instance.IsContentOpen), "no news entry");
			Assert.Equal(attacker.Name + " attacked your Ships: DamagedItem", GameSession.Find("News1").GetComponent<UnityEngine.UI.Text>().text);

			Assert.True(GameSession.Tap("News1", () => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland && IslandNameView.Instance.IsOpen), "the attacker's island never showed");
			Assert.Equal(attacker.Level, IslandManager.Instance.AttackIsland.IslandObject.Level);
			Assert.Equal(attacker.Items, new[] { IslandItemType.Building, IslandItemType.Animals, IslandItemType.Ships, IslandItemType.Nature, IslandItemType.Artifacts }
				.Select(type => IslandManager.Instance.AttackIsland.IslandObject[type].Level));
			Assert.Equal(attacker.Name, IslandNameView.Instance.NameText.text);

			Assert.True(GameSession.Tap("BackButton", () => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel), "back never returned");

			// The top bar's close tab closes the bar left by the news island: the top-right menu and the nav buttons show again.
			Assert.True(GameSession.Tap("CloseTab", () => !TopMenu.Instance.IsOpen && Host.Scenes.Find("TopRightMenu") != null && Host.Scenes.Find("_slotNavButton") != null), "the news bar never closed");
			// The news list opens again, and its close tab closes it and gives the touches back.
			Assert.True(GameSession.Tap("SideMenuTab", () => JellyServiceLocator.MainMenuInterface.IsMenuOpened), "the side menu never opened");
			Assert.True(GameSession.Tap("NewsButton", () => Host.Scenes.Find("News1") != null && TopMenu.Instance.IsContentOpen), "the news list never opened again");
			Assert.True(GameSession.Tap("CloseTab", () => !TopMenu.Instance.IsOpen && JellyServiceLocator.InputManager.CurrentInputMode == PirateKings.Input.InputMode.All), "the news list never closed");
		}

		[Fact]
		public void TheFirstPirateOfACompletedIslandMinesTheGoldBucketAndItsClaimAddsTheCash()
		{
			while (Me.Level < 3)
				CompleteIsland();
			Me.Bucket = 50000;
			Assert.True(GameSession.Tap("PlayerPirateCharacter", () => GUIManager.Instance.IslandMapPopup.IsOpen), "the islands map never opened");
			IslandMap map = GUIManager.Instance.IslandMapPopup.IslandMap;
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("PirateBar") != null, 15f), "no pirate bar on the first completed island");
			Assert.Equal(new[] { "Island 1", "Island 2" }, map.IslandMapItems.Where(island => island.MapIsland.Level < Me.Level).Select(island => island.NameText.text));

			Assert.True(GameSession.Tap("PirateBar", () => map.PirateShop.IsVisible && !map.PirateShop.IsFading), "the pirate shop never showed");
			Assert.True(GameSession.Tap("Pirate1", () => Me.Pirates[0] == 1), "the pirate was never bought");
			Assert.True(Engine.RunUntil(() => CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(1) == 1, 10f), "the client never counted the pirate");
			// The pirate shop goes and the claim bar comes up, with the gold that the bucket holds.
			var claimBar = GameSession.Find("ClaimProgressBar").GetComponent<PirateKings.GUI.Popups.ClaimProgressBarView>();
			Assert.True(Engine.RunUntil(() => claimBar.IsVisible && !map.PirateShop.IsVisible && GoldBucket.Instance.GoldFill.localScale.y > 0f, 10f), "the gold bucket never filled");

			long cash = Me.Cash;
			Assert.True(GameSession.Tap("ClaimBucketButton", () => Me.Cash > cash), "the claim never came");
			Assert.InRange(Me.Cash - cash, 50000, 51000);
			Assert.Equal(0, Me.Bucket);
			Assert.True(Engine.RunUntil(() => Client.LatestPlayerImage.Cash == Me.Cash && GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text == Me.Cash.ToString("N0"), 10f));
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("MapCloseButton") != null, 10f), "the map's close button never came back");

			// A drag across the map (an island's width to the left) brings Island 2, whose pirate costs: the top bar's cash follows it.
			Me.Cash += 10000000;
			Assert.True(Engine.RunUntil(() => map.IslandMapItems[0].PiratePositions[0].childCount == 1, 10f), "the bought pirate never reached its island");
			Pointer.Swipe(new Vector2(0.6f, 0.5f), new Vector2(0.377f, 0.5f), map.gameObject);
			Assert.True(Engine.RunUntil(() => map.SelectedIslandLevel == 2 && !map.IsScrolling && Host.Scenes.Find("PirateBar") != null, 10f), "the map never reached Island 2");
			Assert.True(GameSession.Tap("PirateBar", () => map.PirateShop.IsVisible && !map.PirateShop.IsFading), "the pirate shop never showed");
			Assert.True(GameSession.Tap("Pirate1", () => Me.Pirates[1] == 1), "the pirate was never bought");
			Assert.True(Engine.RunUntil(() => GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text == Me.Cash.ToString("N0"), 10f), "the top bar's cash never followed the pirate");
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("MapCloseButton") != null, 10f), "the map's close button never came back");
			Assert.True(GameSession.Tap("MapCloseButton", () => !GUIManager.Instance.IslandMapPopup.IsOpen), "the map never closed");
			GameSession.WaitForWheel();
		}
	}
}
