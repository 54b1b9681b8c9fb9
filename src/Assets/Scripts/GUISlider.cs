using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class GUISlider : MonoBehaviour
{
	public Vector3 HiddenOffset;
	public float SlideTime = 0.3f;

	private Vector3 _shownPosition;

	public bool IsVisible { get; private set; }

	private void Awake()
	{
		_shownPosition = transform.localPosition;
		IsVisible = true;
	}

	public void SlideOut(bool animate)
	{
		IsVisible = false;
		Vector3 hiddenPosition = _shownPosition + HiddenOffset;
		if (animate)
		{
			GetComponent<MoveTween>().Play(hiddenPosition, SlideTime);
		}
		else
		{
			transform.localPosition = hiddenPosition;
		}
	}
}
