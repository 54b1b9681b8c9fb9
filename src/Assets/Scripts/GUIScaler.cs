using System.Collections;
using Easing;
using UnityEngine;

[RequireComponent(typeof(ScaleTween))]
public class GUIScaler : MonoBehaviour
{
	public float ShowScaleTime = 0.3f;
	public float HideScaleTime = 0.3f;

	private ScaleTween _scaleTween;
	private Vector3 _shownScale;

	private void Awake()
	{
		_scaleTween = GetComponent<ScaleTween>();
		_shownScale = transform.localScale;
	}

	public IEnumerator Show()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		_scaleTween.OnTweenComplete = null;
		_scaleTween.Play(_shownScale, ShowScaleTime, EaseType.EaseOutBack);
		yield return new WaitForSeconds(ShowScaleTime);
	}

	public void Hide()
	{
		_scaleTween.OnTweenComplete = () => gameObject.SetActive(false);
		_scaleTween.Play(Vector3.zero, HideScaleTime, EaseType.InQuad);
	}
}
