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
			Server = GameServer.Start(0, 7);
			ConfigurationSettings.Instance.Data.Configurables["ServersConfiguration"]["ServerAddress"] = Server.Url.TrimEnd('/');
			ConfigurationSettings.Instance.Data.Configurables["ServersConfiguration"]["PreloginDataAddress"] = Server.Url + "prelogin";
			SceneManager.sceneLoaded += (scene, mode) => LoadedScenes.Add(scene.buildIndex);
			Host.Scenes.Register();
			Engine.LoadScene(0, false);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("PlayButton") != null, 30f), "the login buttons never showed");
			Pointer.Tap(Host.Scenes.Find("PlayButton"));
			Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 3 && LoadedScenes.Contains(2) && Host.Scenes.Find("MainMenuView") != null, 60f), "the game scenes never loaded");
			Engine.Run(1f);
		}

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
