using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MideRel;
using MideRel.Configuration.Data;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>The program started as the host starts it, against the game server stand-in on a free port: scene 0
	/// boots, the prelogin scene shows the login buttons, a tap on play logs in and the game scenes load.</summary>
	public sealed class GameSession : IDisposable
	{
		public GameSession()
		{
			Engine.DataPath = Path.Combine(Path.GetTempPath(), "PirateKingsTests", Guid.NewGuid().ToString("N"));
			GameServer probe = GameServer.Start(0);
			var address = new Uri(probe.Url);
			probe.Dispose();
			var servers = ConfigurationSettings.Instance.Data.Configurables["ServersConfiguration"];
			foreach (string key in servers.Properties().Select(property => property.Name).ToList())
				servers[key] = ((string)servers[key]).Replace("http://127.0.0.1:8790/", probe.Url).Replace("http://127.0.0.1:8790", probe.Url.TrimEnd('/'));
			SceneManager.sceneLoaded += (scene, mode) => LoadedScenes.Add(scene.buildIndex);

			// The server is down: the login fails and the retry popup is offered.
			Start();
			Pointer.Tap(Host.Scenes.Find("PlayButton"));
			RetryOffered = Engine.RunUntil(() => Host.Scenes.Find("PopupRetryConnectionMobile(Clone)") != null, 30f);

			// The server is up but wants a newer client: a retry reaches it and the update popup is offered.
			Server = GameServer.Start(address.Port, 7);
			Server.MinimumClientVersion = 501;
			Engine.Run(5.5f);
			Pointer.Tap(Host.Scenes.Find("OkButton"));
			UpdateOffered = Engine.RunUntil(() => Host.Scenes.Find("PopupUpdateClient(Clone)") != null, 30f);

			// The updated client starts again: a tap on play logs in and the game scenes load.
			Server.MinimumClientVersion = 0;
			Engine.Reset();
			LoadedScenes.Clear();
			Start();
			Pointer.Tap(Host.Scenes.Find("PlayButton"));
			Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 3 && LoadedScenes.Contains(2) && Host.Scenes.Find("MainMenuView") != null, 60f), "the game scenes never loaded");
			Engine.Run(1f);

			// A new player touches the first-time message: the wheel shows and spins for the first time.
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("FirstTimeMessage") != null, 10f), "no first-time message");
			Spin(Host.Scenes.Find("FirstTimeMessage"), CashSlot);
			Engine.Run(2f);
		}

		private static void Start()
		{
			Host.Scenes.Register();
			Engine.LoadScene(0, false);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("PlayButton") != null, 30f), "the login buttons never showed");
		}

		public bool RetryOffered { get; }

		public bool UpdateOffered { get; }

		public GameServer Server { get; }

		public List<int> LoadedScenes { get; } = new List<int>();

		public static GameObject Find(string name)
		{
			return Engine.Objects.FirstOrDefault(go => go.name == name);
		}

		/// <summary>The wheel's first cash segment.</summary>
		public const int CashSlot = 0;

		/// <summary>Touches the object that spins the wheel, with the development client's cheat asking the server for that
		/// segment, and runs frames until the spin has ended.</summary>
		public static void Spin(GameObject touched, int slot)
		{
			var wheel = (Wheel)JellySingletonHolder<IWheel, Wheel>.Instance;
			int totalSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.TotalSpins;
			wheel.Cheat = slot;
			Pointer.Tap(touched);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.CkmClient.LatestPlayerImage.TotalSpins > totalSpins && !wheel.IsSpinning, 20f), "the spin never ended");
			wheel.Cheat = -1;
		}

		/// <summary>Runs frames until the wheel takes a press: no spin, result animation, transition or call under way.</summary>
		public static void WaitForWheel()
		{
			Assert.True(Engine.RunUntil(() => !((Wheel)JellySingletonHolder<IWheel, Wheel>.Instance).IsSpinning
				&& !JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying() && !TransitionManager.Instance.IsTransitioning
				&& TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel && !JellyServiceLocator.CkmClient.IsCallingWebService, 30f), "the wheel never came back");
		}

		/// <summary>Taps the active object of that name or path, as the host does once the screen has shown it, and runs frames
		/// until the condition holds.</summary>
		public static bool Tap(string name, Func<bool> until, float timeoutSeconds = 20f)
		{
			Engine.Run(0.3f);
			GameObject target = Host.Scenes.Find(name);
			Assert.True(target != null, name + " is not on screen");
			Pointer.Tap(target);
			return Engine.RunUntil(until, timeoutSeconds);
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameSession>
	{
	}
}
