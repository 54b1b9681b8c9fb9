// Stand-in for the Unity engine: AssetBundle. No bundle art exists here: a bundle's bytes are JSON naming its text assets
// ({"name": "...", "data": "..."}); any other asset loaded from it is what Resources gives for its name and type: shipped
// data where there is some, else a blank placeholder.
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private JObject _texts;

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null || binary.Length == 0)
				return null;
			try
			{
				return new AssetBundle { _texts = JObject.Parse(Encoding.UTF8.GetString(binary)) };
			}
			catch (Newtonsoft.Json.JsonException)
			{
				return null;
			}
		}

		public Object LoadAsset(string name, System.Type type)
		{
			if (destroyed)
				return null;
			if (type == typeof(TextAsset) && _texts[name] != null)
				return new TextAsset((string)_texts[name]) { name = name };
			return Resources.Load(name, type);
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
