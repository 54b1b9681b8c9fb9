using System;
using System.Linq;
using MideRel;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The tournaments: points from play, the popup with the places, and the finished tournament's prize.</summary>
	[Collection("Game")]
	public class TournamentTests
	{
		private const int GoldenSlot = 11;

		private readonly GameSession _session;

		public TournamentTests(GameSession session)
		{
			_session = session;
		}

		private static void ShowPopup()
		{
			JellyServiceLocator.GameplayContext.GetInstance<ShowTournamentPopupSignal>().Dispatch(TournamentPopupTrigger.CounterBar, true);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find(PromotionTests.TournamentPopup) != null, 10f), "no tournament popup");
			Engine.Run(2f);
		}

		private static void ClosePopup()
		{
			Assert.True(GameSession.Tap(PromotionTests.TournamentPopup + "/CloseButton", () => Host.Scenes.Find(PromotionTests.TournamentPopup) == null));
		}

		[Fact]
		public void AGoldenWedgeEarnsPointsThePlayerTakesTheFirstPlaceAndClaimsTheFinishedTournamentsPrize()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			Tournament tournament = null;
			JellyServiceLocator.GameplayContext.GetInstance<ITournamentsService>().GetFirstTournament().Done(t => tournament = t);
			Assert.True(Engine.RunUntil(() => tournament != null, 10f));
			long score = tournament.CurrentPlayerScore;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GoldenSlot);
			Assert.True(Engine.RunUntil(() => tournament.CurrentPlayerScore == score + 50, 10f), "no points");

			ShowPopup();
			string name = LoginResponseContainer.LoginResponse.PlayerMetaData.Name;
			Transform row = Host.Scenes.Find(PromotionTests.TournamentPopup).GetComponentsInChildren<TournamentLeaderboardItemView>()
				.Select(item => item.transform).Single(item => item.Find("_playerNameText").GetComponent<TextMeshProUGUI>().text == name);
			Assert.Equal("1", row.Find("_playerRankText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal((score + 50).ToString(), row.Find("_playerPointsText").GetComponent<TextMeshProUGUI>().text);
			ClosePopup();

			TimeSpan length = _session.Server.TournamentLength;
			_session.Server.TournamentLength = TimeSpan.FromMilliseconds(1);
			try
			{
				ShowPopup();
				Assert.Equal(TournamentStateType.FinishedNotClaimed, tournament.State);
				ClosePopup();
				ShowPopup();
				var pirate = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
				int gifts = pirate.Gifts.Count;
				Assert.True(GameSession.Tap(PromotionTests.TournamentPopup + "/_claimPrizeView/ClaimPrizeButton", () => pirate.ClaimedTournaments.Contains(0)));
				Assert.True(Engine.RunUntil(() => !JellyServiceLocator.GameplayContext.GetInstance<ITournamentsService>().HasTournaments, 10f));
				Assert.Equal(gifts + 1, pirate.Gifts.Count);
				Assert.Equal("Tournament", pirate.Gifts.Last().Source);
			}
			finally
			{
				_session.Server.TournamentLength = length;
			}

			// No tournament is left: the popup opened again drops its loader and shows its content.
			ShowPopup();
			Assert.Null(Host.Scenes.Find("PopupContext/PopupManager/_loader"));
			Assert.NotNull(Host.Scenes.Find(PromotionTests.TournamentPopup + "/_contentView"));
			ClosePopup();
		}
	}
}
