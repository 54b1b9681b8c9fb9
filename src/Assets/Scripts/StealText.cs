using UnityEngine;

public class StealText : MonoBehaviour
{
	public exSpriteFont Text;

	public void UpdateText(string text)
	{
		Text.text = text;
		Text.Commit();
	}
}
