// Stand-in for 2D Toolkit: tk2dTextMesh, a text with its colour and scale; Commit would rebuild its mesh, and nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public Color color = Color.white;

	public Vector3 scale = Vector3.one;

	public void Commit()
	{
	}
}
