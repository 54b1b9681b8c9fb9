// Stand-in for the Unity engine: Scene, a loaded scene by its build index.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(int buildIndex)
		{
			this.buildIndex = buildIndex;
		}

		public int buildIndex { get; }

		public string name => Engine.SceneName(buildIndex);

		public bool isLoaded => buildIndex >= 0;
	}
}
