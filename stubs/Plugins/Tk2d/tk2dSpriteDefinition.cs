// Stand-in for 2D Toolkit: tk2dSpriteDefinition, one sprite of a collection: its name, its corners on the atlas and how it is turned there.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public enum FlipMode
	{
		None,
		Tk2d,
		TPackerCW
	}

	public string name;

	public Vector2[] uvs = { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };

	public FlipMode flipped;

	internal Vector3 size = new Vector3(1f, 1f, 0f);
}
