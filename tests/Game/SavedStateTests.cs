using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service;
using MideRel;
using MideRel.Misc;
using PirateKings.Framework.Services;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Saved state and checks: the server keeps its players, a returning player finds their state; the
	/// speed hack check and the time counter.</summary>
	[Collection("Game")]
	public class SavedStateTests
	{
		public SavedStateTests(GameSession session)
		{
		}

		[Fact]
		public void AReturningPlayerFindsTheirIslandCashAndSpinsOnTheServerStartedAgain()
		{
			GameSession.WaitForWheel();
			CKMClient playing = JellyServiceLocator.CkmClient;
			// The server starts again from the players it kept in the data folder; the device logs in as it did.
			using (GameServer restarted = GameServer.Start(0))
			{
				var communicator = new SimpleRetryCommunicator(2, restarted.Url.TrimEnd('/'), 0.1f, 1f) { CoroutineService = new CoroutineService() };
				var client = new CKMClient { CoroutineService = communicator.CoroutineService, ServerCommunicator = communicator };
				client.Initialize();
				LoginResponse answer = null;
				client.Login(JellyUniqueIdentifierUtil.GetUniqueIdentifier(), null, "", "", "", "", "en", new string[0], "500", "", response => answer = response);
				Assert.True(Engine.RunUntil(() => answer != null, 30f));
				Assert.Equal(SaveManager.RegularSecretKey, answer.Key);
				Assert.Equal(playing.LatestPlayerImage.Cash, answer.PlayerState.Cash);
				Assert.Equal(playing.LatestPlayerImage.Spins, answer.PlayerState.Spins);
				Assert.Equal(playing.LatestPlayerIslandImage.ToString(), answer.Island.ToString());
			}
		}

		[Fact]
		public void SpeedHackDetectionReactsWhenTheGameClockKeepsFallingBehindTheDeviceClock()
		{
			var detection = Engine.Activate(Engine.Build("SpeedHackDetection", null, typeof(SpeedHackDetection))).GetComponent<SpeedHackDetection>();
			bool detected = false;
			detection.SpeedHackDetected += () => detected = true;
			float maximumDeltaTime = Time.maximumDeltaTime;
			Time.maximumDeltaTime = 0.001f;
			try
			{
				for (float end = Time.realtimeSinceStartup + 15f; !detected && Time.realtimeSinceStartup < end;)
					Engine.Run(0.5f);
				Assert.True(detected);
			}
			finally
			{
				Time.maximumDeltaTime = maximumDeltaTime;
			}
			Engine.Run(0.1f);
			Assert.True(detection == null);
		}

		[Fact]
		public void TheTimeCounterTicksEachSecondDownToZeroThenStops()
		{
			var counter = Engine.Activate(Engine.Build("TimeCounter", null, typeof(TimeCounter))).GetComponent<TimeCounter>();
			var ticks = new List<int>();
			bool done = false;
			counter.OnTimerTick += left => ticks.Add((int)left.TotalSeconds);
			counter.OnTimerDone += () => done = true;
			Assert.False(counter.Init(0f));
			// As ShopTimer counts a sale: its seconds from the game's start.
			Assert.True(counter.Init(Time.realtimeSinceStartup + 2f));
			counter.Run();
			Assert.True(Engine.RunUntil(() => done, 5f));
			Assert.Equal(new[] { 1, 0 }, ticks.Skip(ticks.Count - 2));
			Assert.False(counter.enabled);
			UnityEngine.Object.Destroy(counter.gameObject);
		}
	}
}
