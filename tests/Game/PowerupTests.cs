using System;
using System.Linq;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Game.Events;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Powerups.</summary>
	[Collection("Game")]
	public class PowerupTests
	{
		private readonly GameSession _session;

		public PowerupTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void TheDoubleHitVideoAtTheDaysVideoLimitDoublesTheNextAttacksCashAndTheCannonShowsIt()
		{
			GameSession.WaitForWheel();
			IPowerupManager powerups = JellyServiceLocator.PowerupManager;
			Assert.Equal(Enum.GetValues(typeof(PowerupType)).Length, powerups.Powerups.Count);
			Assert.False(powerups.GetPowerUp(PowerupType.DoubleHit).IsActive);
			Assert.Null(Host.Scenes.Find("_doubleHitPowerupCannonIndicator"));
			// The day's videos are used: the double hit's video is played all the same.
			PirateKings.StandIn.Server.Pirate me = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
			int videos = me.Videos;
			me.VideoDay = DateTime.UtcNow.Date;
			me.Videos = PirateKings.StandIn.Server.Economy.VideoLimit;
			try
			{
				Assert.True(GameSession.Tap("GameplayContext/DoubleHitPowerup/_watchVideoButton/WatchVideoButton", () => powerups.GetPowerUp(PowerupType.DoubleHit).IsActive, 15f), "the double hit never started");
				Assert.True(me.DoubleHitUntil > DateTime.UtcNow);
				Assert.True(Engine.RunUntil(() => Host.Scenes.Find("_doubleHitPowerupCannonIndicator") != null, 5f), "the double hit never showed on the cannon");
			}
			finally
			{
				me.Videos = videos;
			}

			// The next attack's cash is doubled, the one after it is not (each on a shield, for half the attack's cash).
			var attacks = new AttackTests(_session);
			long[] gained = new long[2];
			for (int i = 0; i < gained.Length; i++)
			{
				attacks.SpinToAttack(1);
				long cash = me.Cash;
				AttackTests.TapAndWaitForTheResult(Enumerable.Range(0, AttackTests.Buttons.Length).First(item => Host.Scenes.Find(AttackTests.Buttons[item] + "AttackButton") != null));
				gained[i] = me.Cash - cash;
			}
			Assert.Equal(2 * gained[1], gained[0]);
			Assert.False(powerups.GetPowerUp(PowerupType.DoubleHit).IsActive);
		}

		[Fact]
		public void TheStoreListsTheTimedPowerupsAnUnpaidPurchaseGrantsNothingAndAPaidOneRuns()
		{
			GameSession.WaitForWheel();
			IPowerupManager powerups = JellyServiceLocator.PowerupManager;
			Assert.True(GameSession.Tap("PowerupsIndicatorButton", () => GameSession.Find("PowerupStorePopup(Clone)") != null), "no store");
			Engine.Run(0.5f);
			Assert.Equal(powerups.Powerups.OfType<TimedPowerup>().Count(), GameSession.Find("PowerupStorePopup(Clone)").transform.Find("Powerups").childCount);
			PowerupType? failed = null;
			JellyServiceLocator.GameplayContext.GetInstance<IPowerupsEventBus>().PowerupPurchaseFailed += type => failed = type;
			Assert.True(GameSession.Tap("BuyButton", () => failed != null, 10f), "the purchase never ended");
			var powerup = (TimedPowerup)powerups.GetPowerUp(failed.Value);
			Assert.False(powerup.IsActive);

			// Paid, the powerup runs on the server and in the client, and the indicator shows its time.
			GoogleIAB.StandInPaid = true;
			try
			{
				Assert.True(GameSession.Tap("BuyButton", () => powerup.IsActive, 20f), "the bought powerup never ran");
			}
			finally
			{
				GoogleIAB.StandInPaid = false;
			}
			Assert.True(_session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey).PowerupsUntil[powerup.Name] > DateTime.UtcNow.AddSeconds(powerup.DurationInSeconds - 60));
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("PowerupsIndicator/_activePowerupStopWatch/_text")?.GetComponent<TMPro.TextMeshProUGUI>().text.Length > 0, 10f), "the indicator never showed the powerup's time");
			Input.PressKey(KeyCode.Escape);
			Assert.True(Engine.RunUntil(() => GameSession.Find("PowerupStorePopup(Clone)") == null, 5f), "the store never closed");
		}
	}
}
