using System;
using System.Linq;
using Assets.Scripts.Web_Service;
using MideRel;
using PirateKings.Framework;
using PirateKings.Framework.Contexts.Views;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.Managers.Language;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The start: boot, prelogin, login and the game scenes, as the host runs them.</summary>
	[Collection("Game")]
	public class StartTests
	{
		private readonly GameSession _session;

		public StartTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void BootLoadsThePreloginThenTheGameScenesWithTheBootstrapperServicesShared()
		{
			Assert.Equal(new[] { 0, 1, 3, 2 }, _session.LoadedScenes.Take(4));
			IStrangeBaseContext gameplay = JellyServiceLocator.GameplayContext;
			Assert.Same(JellyServiceLocator.GetBootstrappedService<ILanguageManager>(), gameplay.GetInstance<ILanguageManager>());
			Assert.Equal(_session.Server.Url.TrimEnd('/'), gameplay.GetInstance<IPirateKingsConfigurationManager>().PirateKingsServerAddress);
		}

		[Fact]
		public void LoginKeepsTheServersAnswerAndThePlayersState()
		{
			LoginResponse login = LoginResponseContainer.LoginResponse;
			Assert.True(login.IsValid);
			Assert.False(string.IsNullOrEmpty(login.Key));
			Assert.Equal(login.Key, SaveManager.RegularSecretKey);
			Assert.NotEmpty(login.BetWheelsData.Wheels);
			Assert.True(JellyServiceLocator.CkmClient.LatestPlayerImage.Spins > 0);
		}

		[Fact]
		public void PreloginOffersARetryWhenTheServerIsDownAndTheUpdateToAnOldClient()
		{
			Assert.True(_session.RetryOffered);
			Assert.True(_session.UpdateOffered);
		}

		[Fact]
		public void AFailedConnectionReachesTheCallbackAfterTheRetries()
		{
			var communicator = new SimpleRetryCommunicator(2, "http://127.0.0.1:9", 0.1f, 1f) { CoroutineService = new CoroutineService() };
			var client = new CKMClient { CoroutineService = communicator.CoroutineService, ServerCommunicator = communicator };
			client.Initialize();
			bool failureRaised = false;
			client.OnCompleteConnectionFailure += () => failureRaised = true;
			LoginResponse answer = null;
			client.Login("device", null, "", "", "", "", "en", new string[0], "500", "", response => answer = response);
			Assert.True(Engine.RunUntil(() => answer != null, 30f));
			Assert.True(answer.IsConnectionFailure);
			Assert.True(failureRaised);
		}

		[Fact]
		public void TheGameplayContextMediatesItsViews()
		{
			var mediator = GameSession.Find("MainMenuView").GetComponent<MainMenuMediator>();
			Assert.NotNull(mediator);
			Assert.Same(GameSession.Find("MainMenuView").GetComponent<PirateKings.Framework.Views.MainMenuView>(), mediator.View);
			Assert.NotNull(mediator.SideMenuOpenStartSignal);
		}

		[Fact]
		public void ACrossContextBindingOfThePopupContextIsTheGameplayContexts()
		{
			var popupContext = (BaseMvcsContext)UnityEngine.Object.FindObjectOfType<PopupContextView>().context;
			Assert.Same(popupContext.GetInstance<IPopupManager>(), JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>());
		}
	}
}
