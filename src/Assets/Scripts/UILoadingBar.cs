using UnityEngine;
using UnityEngine.UI;

public class UILoadingBar : MonoBehaviour
{
	[SerializeField]
	private Image _fillImage;

	[SerializeField]
	private Text _text;

	public void UpdateText(string text)
	{
		_text.text = text;
	}

	public void UpdateProgress(float progress, bool animate)
	{
		_fillImage.fillAmount = progress;
	}
}
