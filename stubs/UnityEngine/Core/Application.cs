// Stand-in for the Unity engine: Application, its platform (a host setting, Android by default), paths on disk and levels.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform => Engine.Platform;

		public static bool isEditor => false;

		public static bool isPlaying => true;

		public static string unityVersion => "5.6.0f3";

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath => Folder("persistent");

		public static string temporaryCachePath => Folder("cache");

		public static string dataPath => Folder("data");

		public static int loadedLevel => Engine.ActiveScene;

		public static string loadedLevelName => Engine.SceneName(Engine.ActiveScene);

		private static string Folder(string name)
		{
			string path = Path.Combine(Engine.DataPath, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(int index)
		{
			Engine.LoadScene(index, false);
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadScene(Engine.SceneIndex(name), false);
		}

		public static void LoadLevelAdditive(int index)
		{
			Engine.LoadScene(index, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("[Application] OpenURL " + url);
		}

		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			Engine.Quit();
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}
}
