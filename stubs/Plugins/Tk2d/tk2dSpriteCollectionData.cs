// Stand-in for 2D Toolkit: tk2dSpriteCollectionData, a sprite atlas. The art is missing, so a sprite asked for by a name
// the collection doesn't hold gets a blank definition of that name, and the atlas texture is blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	private static tk2dSpriteCollectionData _blank;

	[SerializeField] private List<tk2dSpriteDefinition> _spriteDefinitions = new List<tk2dSpriteDefinition>();
	[SerializeField] private Texture[] _textures;

	internal static tk2dSpriteCollectionData Blank => _blank != null ? _blank : (_blank = Engine.BuildAsset(() => new GameObject("Blank Sprite Collection").AddComponent<tk2dSpriteCollectionData>()));

	public Texture[] textures => _textures != null && _textures.Length > 0 ? _textures : (_textures = new Texture[] { new Texture2D(2, 2) });

	public int GetSpriteIdByName(string name)
	{
		int id = _spriteDefinitions.FindIndex(d => d.name == name);
		if (id >= 0 || name == null)
			return Mathf.Max(id, 0);
		_spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
		return _spriteDefinitions.Count - 1;
	}

	public tk2dSpriteDefinition GetSpriteDefinition(string name)
	{
		return Definition(GetSpriteIdByName(name));
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		while (_spriteDefinitions.Count <= id)
			_spriteDefinitions.Add(new tk2dSpriteDefinition { name = "" });
		return _spriteDefinitions[id];
	}
}
