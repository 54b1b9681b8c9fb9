using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
	/// <summary>The scenes as Unity would load them: each index builds its root objects.</summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene(0, "Bootstrapper", () => { });
		}

		/// <summary>The first active object with that name, or that path from a root ("Root/Child").</summary>
		public static GameObject Find(string nameOrPath)
		{
			return Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && (go.name == nameOrPath || Path(go.transform) == nameOrPath));
		}

		/// <summary>Writes the active objects of the loaded scenes as a tree, each with its text.</summary>
		public static void Show(TextWriter writer)
		{
			writer.WriteLine("[Scene " + Engine.ActiveScene + " " + Engine.SceneName(Engine.ActiveScene) + "]");
			foreach (GameObject root in Engine.Objects.Where(go => go.transform.parent == null && go.activeInHierarchy))
				Show(writer, root.transform, 1);
		}

		private static void Show(TextWriter writer, Transform t, int depth)
		{
			string text = string.Join(" | ", t.gameObject.GetComponents<Component>()
				.Select(c => c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public)?.GetValue(c) as string)
				.Where(s => !string.IsNullOrEmpty(s)));
			writer.WriteLine(new string(' ', depth * 2) + t.name + (text.Length > 0 ? ": \"" + text + "\"" : ""));
			foreach (Transform child in t)
				if (child.gameObject.activeSelf)
					Show(writer, child, depth + 1);
		}

		private static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
