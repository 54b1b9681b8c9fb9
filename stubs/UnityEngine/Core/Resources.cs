// Stand-in for the Unity engine: Resources, giving the project's shipped data (src/Resources, copied beside the program)
// where there is some (settings, and the plainest form of a prefab that a job needs), else a blank placeholder.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(Root, path);
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				foreach (string extension in new[] { ".txt", ".json", ".bytes", ".xml", ".csv" })
					if (File.Exists(file + extension))
						return new TextAsset(File.ReadAllText(file + extension)) { name = Path.GetFileName(path) };
			}
			if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				bool shipped = File.Exists(file + ".prefab.json");
				GameObject prefab = Engine.BuildAsset(() => shipped ? Prefab.Build(JObject.Parse(File.ReadAllText(file + ".prefab.json")), null) : new GameObject(Path.GetFileName(path)));
				if (!typeof(Component).IsAssignableFrom(systemTypeInstance))
					return prefab;
				// A component type gives the prefab's component of that type; a blank placeholder has one.
				return prefab.GetComponent(systemTypeInstance) ?? (shipped || systemTypeInstance.IsAbstract ? null : prefab.AddComponent(systemTypeInstance));
			}
			if (systemTypeInstance.IsAbstract)
				return null;
			var asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
			asset.name = Path.GetFileName(path);
			if (File.Exists(file + ".json"))
				JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), asset, SerializedFieldsResolver.Settings);
			return asset;
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Complete();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}
}
