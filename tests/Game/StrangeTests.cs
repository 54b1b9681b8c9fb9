using System.Collections.Generic;
using MideRel;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Signals.Tutorial;
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>StrangeIoC as the game's contexts use it: signals bound to the first commit's commands.</summary>
	[Collection("Game")]
	public class StrangeTests
	{
		public StrangeTests(GameSession session)
		{
		}

		[Fact]
		public void ASignalRunsItsCommandWithTheSignalsValue()
		{
			var woodBar = JellyServiceLocator.GameplayContext.GetInstance<ITopWoodBar>();
			JellyServiceLocator.GameplayContext.GetInstance<OpenFriendsConnectSignal>().Dispatch("MainMenu");
			Assert.Equal(TopWoodBarContentType.FriendsConnect, woodBar.LastContentType);
			Assert.True(Engine.RunUntil(() => woodBar.ViewState == TopWoodBarViewState.Open, 10f));
			JellyServiceLocator.CoroutineService.StartCoroutine(woodBar.Close());
			Assert.True(Engine.RunUntil(() => woodBar.ViewState == TopWoodBarViewState.Closed, 10f));
		}

		[Fact]
		public void AServerRefusalRejectsThePromiseIntoTheCommandsFailPath()
		{
			var errors = new List<string>();
			Application.LogCallback collect = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
			Application.logMessageReceived += collect;
			var signal = JellyServiceLocator.GetSignal<ClaimEndTutorialRewardSignal>();
			signal.Dispatch();
			Engine.Run(1f);
			signal.Dispatch();
			bool failed = Engine.RunUntil(() => errors.Contains("Failed to claim tutorial end prize on server"), 10f);
			Application.logMessageReceived -= collect;
			Assert.True(failed);
			PromotionTests.ClosePromotions();
		}
	}
}
