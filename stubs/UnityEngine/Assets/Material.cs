// Stand-in for the Unity engine: Material, keeping its shader, colour, textures and shader properties.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		private Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			_properties = new Dictionary<string, object>(source._properties);
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; } = 2000;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex", null); }
			set { _properties["_MainTex"] = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { return Get("_MainTex_Offset", Vector2.zero); }
			set { SetTextureOffset("_MainTex", value); }
		}

		private T Get<T>(string name, T fallback)
		{
			return _properties.TryGetValue(name, out object value) && value is T found ? found : fallback;
		}

		public void SetFloat(string name, float value)
		{
			_properties[name] = value;
		}

		public float GetFloat(string name)
		{
			return Get(name, 0f);
		}

		public void SetColor(string name, Color value)
		{
			_properties[name] = value;
		}

		public Color GetColor(string name)
		{
			return Get(name, Color.white);
		}

		public void SetColor(int nameID, Color value)
		{
			SetColor(Shader.PropertyName(nameID), value);
		}

		public void SetVector(string name, Vector4 value)
		{
			_properties[name] = value;
		}

		public Vector4 GetVector(string name)
		{
			return Get(name, new Vector4(0f, 0f, 0f, 0f));
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			_properties[name + "_Offset"] = value;
		}

	}
}
