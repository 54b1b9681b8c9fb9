using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The popups: the popup context opens and closes them from their prefabs; Android's back key closes
	/// the open one and, on the main screen, offers the exit.</summary>
	[Collection("Game")]
	public class PopupTests
	{
		/// <summary>The path of the layer that the popup context opens its popups on.</summary>
		internal const string Layer = "PopupContext/PopupManager/PopupLayer/";

		private const string ExitPopup = "ExitApplicationPopup(Clone)";

		private const string CreditsPopup = "CreditsPopup(Clone)";

		private const string NoVideoPopup = "NoFreeChestVideoPopup(Clone)";

		private readonly GameSession _session;

		public PopupTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void TheBackKeyOpensTheExitPopupOnTheMainScreenClosesItAndTheExitButtonQuits()
		{
			GameSession.WaitForWheel();
			Assert.True(Back(() => Opened<ExitApplicationPopupMediator>(ExitPopup)), "the back key offered no exit");
			Assert.True(Back(() => Host.Scenes.Find(ExitPopup) == null), "the back key left the exit popup open");
			Assert.True(Back(() => Opened<ExitApplicationPopupMediator>(ExitPopup)));
			Pointer.Tap(Host.Scenes.Find(Layer + ExitPopup + "/ExitButton"));
			Engine.Run(5f);
			Assert.True(Engine.QuitRequested, "the exit button didn't quit");
			Restart();
		}

		[Fact]
		public void TheBackKeyClosesTheTopPopupThenTheOneUnderIt()
		{
			GameSession.WaitForWheel();
			JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.Credits);
			Assert.True(Engine.RunUntil(() => Opened<CreditsPopupMediator>(CreditsPopup), 10f));
			JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.NoFreeChestVideo);
			Assert.True(Engine.RunUntil(() => Opened<NoFreeChestVideoPopupMediator>(NoVideoPopup), 10f));
			Assert.True(Back(() => Host.Scenes.Find(NoVideoPopup) == null), "the back key left the top popup open");
			Assert.NotNull(Host.Scenes.Find(CreditsPopup));
			Assert.True(Back(() => Host.Scenes.Find(CreditsPopup) == null), "the back key left the popup under it open");
		}

		[Fact]
		public void AnExpiredSessionOffersTheMessagePopupWhoseButtonLogsInAgain()
		{
			PromotionTests.EndTutorial(_session);
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			string key = client.SecretKey;
			// The player logged in on another device: this one's session token is no longer the server's.
			_session.Server.Find(p => p.Key == key).Session = "another device";
			client.SetPushNotifications(true);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("SessionExpiredPopup") != null, 10f), "no session-expired popup");
			Assert.True(GameSession.Tap("ReloginButton", () => Engine.ActiveScene == 1, 10f), "the popup didn't log in again");
			Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 3 && Host.Scenes.Find("MainMenuView") != null
				&& JellyServiceLocator.CkmClient.SessionToken == _session.Server.Find(p => p.Key == key).Session, 60f), "the game never came back");
			Engine.Run(2f);
			PromotionTests.ClosePromotions();

			// The game scene's context bound its signals anew: a video watched now is claimed once, not once per login.
			GameSession.WaitForWheel();
			_session.Server.Find(p => p.Key == key).Spins = 3;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => GameSession.Find("NavFreeChestVideoButton").GetComponent<NavFreeChestVideoButtonView>().IsVisable, 5f), "no free chest offered");
			int videos = _session.Server.Find(p => p.Key == key).Videos;
			Assert.True(GameSession.Tap("FreeChestButton", () => Host.Scenes.Find(RewardVideoTests.ChestClaim) != null, 20f), "no chest to claim");
			Engine.Run(1f);
			Assert.Equal(videos + 1, _session.Server.Find(p => p.Key == key).Videos);
			Assert.True(GameSession.Tap(RewardVideoTests.ChestClaim, () => Host.Scenes.Find("FreeChestPopup(Clone)") == null, 10f), "the chest never closed");
		}

		[Fact]
		public void BuildingWithoutTheCashOffersTheOutOfCashPopupWithTheStoresPackage()
		{
			GameSession.WaitForWheel();
			CKMClient client = JellyServiceLocator.CkmClient;
			var pirate = _session.Server.Find(p => p.Key == client.SecretKey);
			long cash = pirate.Cash;
			pirate.Cash = 0;
			try
			{
				// The island's building answer goes where ItemContainer sends it.
				client.UpgradeIslandItem(IslandItemType.Building, answer => ShopManager.Instance.CheckPurchaseResponse(answer, answer.CashSpent, PopupTrigger.IslandStore));
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find("OutOfCashPopup") != null, 10f), "no out-of-cash popup");
				Assert.EndsWith(ShopManager.Instance.GetCurrencyCode(ShopManager.Instance.OutOfCashProduct.ID), GameSession.Find("Price").GetComponent<UnityEngine.UI.Text>().text);
				Engine.Run(1f);
				Assert.True(GameSession.Tap("OutOfCashCloseButton", () => !GameSession.Find("MessagePopup").GetComponent<MessagePopup>().IsOpen, 10f), "the popup never closed");
			}
			finally
			{
				pirate.Cash = cash;
			}
		}

		[Fact]
		public void TheBackKeyClosesTheRatingPopupAndATouchedStarOffersTheRateButtonWhoseRatingClosesIt()
		{
			GameSession.WaitForWheel();
			// The second island's first sight opens it (FinishIslandTreasure).
			GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false, PopupTrigger.Island2Reached);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("RatingPopup") != null, 10f), "no rating popup");
			Engine.Run(1f);
			Assert.True(Back(() => Host.Scenes.Find("RatingPopup") == null && Host.Scenes.Find("MessagePopup") == null), "the back key left the rating popup on screen");
			GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false, PopupTrigger.Island2Reached);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("RatingPopup") != null, 10f), "no rating popup");
			Engine.Run(1f);
			Assert.Null(Host.Scenes.Find("RateButton"));
			Assert.True(GameSession.Tap("Star4", () => Host.Scenes.Find("RateButton") != null), "the star offered no rate button");
			Assert.True(GameSession.Tap("RateButton", () => Host.Scenes.Find("GoodRatingScreen") != null), "the rating was never taken");
			Assert.True(GameSession.Tap("RateUsButton", () => Host.Scenes.Find("RatingPopup") == null && Host.Scenes.Find("MessagePopup") == null), "the rating popup never closed");
		}

		/// <summary>Whether the popup is on screen with its mediator.</summary>
		internal static bool Opened<TMediator>(string popup) where TMediator : Component
		{
			return Host.Scenes.Find(popup)?.GetComponent<TMediator>() != null;
		}

		/// <summary>Presses Android's back key and runs frames until the condition holds.</summary>
		internal static bool Back(Func<bool> until)
		{
			UnityEngine.Input.PressKey(KeyCode.Escape);
			return Engine.RunUntil(until, 10f);
		}

		/// <summary>The player comes back after the quit: the exit's input lock goes with the old run, and the exit popup closes.</summary>
		private static void Restart()
		{
			Engine.QuitRequested = false;
			var input = (LegacyInputManager)JellyServiceLocator.InputManager;
			var locks = (List<InputLockObject>)typeof(LegacyInputManager).GetField("_lockingQueue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(input);
			foreach (InputLockObject exitLock in locks.Where(l => l.InputLockRequest.RequesterName == "ExitAppLock").ToList())
				input.UnlockInput(exitLock);
			Engine.Pause(false);
			Assert.True(Back(() => Host.Scenes.Find(ExitPopup) == null));
		}
	}
}
