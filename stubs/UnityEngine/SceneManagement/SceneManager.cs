// Stand-in for the Unity engine: SceneManager, loading what the host registered for each scene index.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.ActiveScene);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Additive);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Engine.LoadScene(Engine.SceneIndex(sceneName), mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return Engine.LoadScene(Engine.SceneIndex(sceneName), mode == LoadSceneMode.Additive);
		}

		internal static void RaiseSceneLoaded(int index, bool additive)
		{
			sceneLoaded?.Invoke(new Scene(index), additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		}
	}
}
