// Stand-in for the Unity engine: AssetBundle. No bundle content exists here, so an asset loaded from a bundle is what
// Resources gives for its name and type: shipped data where there is some, else a blank placeholder.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null || binary.Length == 0 ? null : new AssetBundle();
		}

		public Object LoadAsset(string name, System.Type type)
		{
			return destroyed ? null : Resources.Load(name, type);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}
}
