using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
			ConfigurationSettings.Instance.Data.Configurables["ServersConfiguration"]["ServerAddress"] = probe.Url.TrimEnd('/');
			ConfigurationSettings.Instance.Data.Configurables["ServersConfiguration"]["PreloginDataAddress"] = probe.Url + "prelogin";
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
