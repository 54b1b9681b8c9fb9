using UnityEngine;

[RequireComponent(typeof(ScaleTween))]
public class ScaleInOut : MonoBehaviour
{
	public float ScaleTime = 0.2f;

	private ScaleTween _scaleTween;
	private Vector3 _shownScale;
	private bool _isDisplayed = true;

	private void Awake()
	{
		_scaleTween = GetComponent<ScaleTween>();
		_shownScale = transform.localScale;
	}

	public bool IsDisplayed
	{
		get { return _isDisplayed; }
		set
		{
			if (_isDisplayed == value)
			{
				return;
			}

			_isDisplayed = value;
			_scaleTween.Play(value ? _shownScale : Vector3.zero, ScaleTime);
		}
	}
}
