// Stand-in for 2D Toolkit: tk2dBaseSprite, a sprite of a collection with its colour and scale, on a mesh renderer; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	[SerializeField] private int _spriteId;
	private tk2dSpriteCollectionData _collection;

	public tk2dSpriteCollectionData Collection => _collection != null ? _collection : (_collection = tk2dSpriteCollectionData.Blank);

	public int spriteId => _spriteId;

	public tk2dSpriteDefinition CurrentSprite => Collection.Definition(_spriteId);

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		return Collection.GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		SetSprite(GetSpriteIdByName(spriteName));
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		_collection = newCollection;
		SetSprite(newSpriteId);
	}

	public virtual Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, Vector3.Scale(CurrentSprite.size, _scale));
	}

	public void Build()
	{
	}
}
