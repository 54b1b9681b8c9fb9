// Stand-in for the Unity engine: Shader, found by name; property names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly List<string> _names = new List<string>();
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out Shader shader))
				_shaders[name] = shader = new Shader { name = name };
			return shader;
		}

		public static int PropertyToID(string name)
		{
			if (!_names.Contains(name))
				_names.Add(name);
			return _names.IndexOf(name) + 1;
		}

		internal static string PropertyName(int id)
		{
			return id > 0 && id <= _names.Count ? _names[id - 1] : "";
		}
	}
}
