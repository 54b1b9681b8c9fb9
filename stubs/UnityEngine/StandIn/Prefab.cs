// Stand-in for the Unity engine's prefab files: a prefab shipped as resource data in its plainest form, JSON naming each
// object, its components with their serialized fields, and its children:
// {"name": "...", "active": true, "components": {"TypeName": {"_field": value}}, "children": [ ... ]}
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
	internal static class Prefab
	{
		internal static GameObject Build(JObject data, Transform parent)
		{
			var go = new GameObject((string)data["name"] ?? "");
			go.activeSelfValue = (bool?)data["active"] ?? true;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (JProperty component in (data["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
			{
				Component c = go.AddComponent(FindType(component.Name));
				if (component.Value.HasValues)
					JsonConvert.PopulateObject(component.Value.ToString(), c, SerializedFieldsResolver.Settings);
			}
			foreach (JObject child in (data["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
				Build(child, go.transform);
			if (parent == null)
				foreach (Component c in go.GetComponentsInChildren<Component>(true))
					Serialization.FillPlaceholders(c, Serialization.Depth);
			return go;
		}

		private static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? throw new ArgumentException("No component type " + name);
		}
	}
}
