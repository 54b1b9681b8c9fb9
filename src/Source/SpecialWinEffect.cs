/*
 * Plays a win flourish on this object: it grows from its starting scale to MaxScale while
 * rotating, then after one second fades the mesh alpha to zero and hides itself. Start adds the
 * three tween components, captures the starting scale and alpha, and deactivates the object, so
 * PlayEffect depends on Start having run first.
 */
using UnityEngine;

public class SpecialWinEffect : MonoBehaviour
{
	public float MaxScale = 2;
	public float ScaleUpSpeed = 1;
	public float RotationSpeed = 1;
	public float AlphaSpeed = .5f;
	public int FinalRotation;
	public Renderer Mesh;

	private ScaleTween _scaleTween;
	private RotateTween _rotateTween;
	private Vector3 _minScale;
	private Vector3 _maxScale;
	private ValueToTween _alphaTween;
	private Color _materialColor;
	private float _startAlpha;
	private float _currentAlpha;

	// Use this for initialization
	private void Start()
	{
		_scaleTween = gameObject.AddComponent<ScaleTween>();
		_rotateTween = gameObject.AddComponent<RotateTween>();
		_alphaTween = gameObject.AddComponent<ValueToTween>();
		// The alpha tween feeds each value to the material through UpdateAlpha and ends the whole
		// effect through FadeComplete.
		_alphaTween.OnValueChanged = UpdateAlpha;
		_alphaTween.OnTweenComplete = FadeComplete;
		
		_maxScale = new Vector3(MaxScale, MaxScale, 1);
		_minScale = transform.localScale;
		_materialColor = Mesh.material.color;
		_startAlpha = _materialColor.a;
		// Hidden until PlayEffect activates it.
		gameObject.SetActive(false);
	}

	private void TestEffect()
	{
		gameObject.SetActive(true);
		transform.localScale = _maxScale;
		// Re-arming this method on completion loops the rotation with no end.
		_rotateTween.OnTweenComplete = TestEffect;
		_rotateTween.Play(new Vector3(0, -30, transform.localEulerAngles.z+FinalRotation), RotationSpeed, Easing.EaseType.EaseInOutCubic);
	}

	public void PlayEffect()
	{
		// Restores the alpha captured in Start, undoing the previous fade.
		_materialColor.a = _startAlpha;
		Mesh.material.color = _materialColor;
		transform.localScale = _minScale;
		gameObject.SetActive(true);
		ScaleUp();
		// The Z target is the current angle plus FinalRotation, e.g. 10 + 90 gives 100.
		_rotateTween.Play(new Vector3(0, -30, transform.localEulerAngles.z+FinalRotation), RotationSpeed, Easing.EaseType.EaseInOutCubic);
	}

	private void ScaleUp()
	{
		_scaleTween.Play(_maxScale, ScaleUpSpeed, Easing.EaseType.EaseOutQuad);
		// The fade starts one second after scaling begins, whatever ScaleUpSpeed is.
		Invoke("FadeOut",1);
	}

	private void FadeOut()
	{

		// If the object was deactivated meanwhile, jump to zero alpha and finish instead of
		// starting a tween.
		if (!gameObject.activeInHierarchy)
		{
			UpdateAlpha(0);
			FadeComplete();
		}
		else
		{
			_alphaTween.Play(_startAlpha, 0, AlphaSpeed, Easing.EaseType.EaseInOutCubic);
		}
	}

	private void UpdateAlpha(float currentvalue)
	{
		_materialColor.a = currentvalue;
		Mesh.material.color = _materialColor;
	}

	private void FadeComplete()
	{
		_rotateTween.Stop();
		_scaleTween.Stop();
		_alphaTween.Stop();
		gameObject.SetActive(false);
	}
}
