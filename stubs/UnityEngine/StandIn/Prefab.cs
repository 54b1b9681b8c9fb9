// Stand-in for the Unity engine's prefab files: a prefab shipped as resource data in its plainest form, JSON naming each
// object, its components with their serialized fields, and its children:
// {"name": "...", "active": true, "components": {"TypeName": {"_field": value}}, "children": [ ... ]}
// A reference to one of the prefab's own objects is its path from the prefab's root ("" for the root), and, where the
// field's type doesn't name the component, ":" and the component's type: "OkButton", ":TypeName" (e.g. a button's
// persistent call: "_onClick": {"persistentCalls": [{"target": ":TypeName", "methodName": "OnOkClick"}]}).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
	internal static class Prefab
	{
		internal static GameObject Build(JObject data, Transform parent)
		{
			var fields = new List<(Component component, JToken data)>();
			GameObject go = Build(data, parent, fields);
			var settings = new JsonSerializerSettings { ContractResolver = SerializedFieldsResolver.Settings.ContractResolver, Converters = { new Reference(go.transform) } };
			foreach (var (component, values) in fields)
				JsonConvert.PopulateObject(values.ToString(), component, settings);
			if (parent == null)
				foreach (Component c in go.GetComponentsInChildren<Component>(true))
					Serialization.FillPlaceholders(c, Serialization.Depth);
			return go;
		}

		private static GameObject Build(JObject data, Transform parent, List<(Component, JToken)> fields)
		{
			var go = new GameObject((string)data["name"] ?? "");
			go.activeSelfValue = (bool?)data["active"] ?? true;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (JProperty component in (data["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
			{
				Component c = go.AddComponent(FindType(component.Name));
				if (component.Value.HasValues)
					fields.Add((c, component.Value));
			}
			foreach (JObject child in (data["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
				Build(child, go.transform, fields);
			return go;
		}

		private static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? throw new ArgumentException("No component type " + name);
		}

		/// <summary>Reads a reference to one of the prefab's objects, or to a component on it.</summary>
		private sealed class Reference : JsonConverter
		{
			private readonly Transform _root;

			public Reference(Transform root)
			{
				_root = root;
			}

			public override bool CanWrite => false;

			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType != JsonToken.String)
					return null;
				string[] parts = ((string)reader.Value).Split(':');
				Transform found = parts[0].Length == 0 ? _root : _root.Find(parts[0]);
				if (found == null)
					throw new ArgumentException("No object " + parts[0] + " in the prefab " + _root.name);
				Type type = parts.Length > 1 ? FindType(parts[1]) : objectType;
				return type == typeof(GameObject) || type == typeof(Object) ? found.gameObject : (object)found.GetComponent(type);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
