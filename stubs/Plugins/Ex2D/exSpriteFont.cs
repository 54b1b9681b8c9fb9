// Stand-in for ex2D: exSpriteFont, a text drawn with a bitmap font, keeping its text, colours and scale; Commit would
// rebuild its mesh, and nothing is drawn.
using UnityEngine;

public class exSpriteFont : MonoBehaviour
{
	[SerializeField] protected string text_ = "";

	public exBitmapFont fontInfo;

	public Color topColor = Color.white;

	public Color botColor = Color.white;

	public Color outlineColor = Color.black;

	public Vector2 scale = Vector2.one;

	public string text
	{
		get { return text_; }
		set { text_ = value; }
	}

	public void Commit()
	{
	}
}
