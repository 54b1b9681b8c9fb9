/*
 * Rocks an object about its z axis by chaining three tweens on the required ValueToTween. Shake
 * tilts to a positive angle, that tween's completion tilts to a negative angle, and that
 * completion eases back to zero. OnValueChanged writes each tweened value into the local z
 * rotation. With RandomAngles set, each step draws its angle and duration from a range; otherwise
 * fixed values of 5, -5 and 0 degrees are used.
 */
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
public class ShakingObject : MonoBehaviour
{
  private ValueToTween _valueToTween;
  private Vector3 _currentRotation;
  private Transform _transform;

  private float _angle;
  private float _tweenTime;
  public bool RandomAngles;

  private void Start()
  {
    if (!GameManager.Instance.IsInit)
    {
      return;
    }

    _transform = transform;
    _currentRotation = _transform.localEulerAngles;
    _valueToTween = GetComponent<ValueToTween>();
    _valueToTween.OnValueChanged += OnValueChanged;
  }

  public void Shake()
  {
    ShakeLeft();
  }

  private void ShakeLeft()
  {
    _angle = RandomAngles ? Random.Range(5, 20) : 5;
    _tweenTime = RandomAngles ? Random.Range(0.05f, 0.2f) : 0.05f;

    _valueToTween.OnTweenComplete = ShakeRight;
    // Each step starts from the current z, so it continues from wherever the previous tween left
    // the rotation.
    _valueToTween.Play(_currentRotation.z, _angle, _tweenTime, Easing.EaseType.OutQuad, delay: 0);
  }

  private void ShakeRight()
  {
    _angle = RandomAngles ? Random.Range(-5, -20) : -5;
    _tweenTime = RandomAngles ? Random.Range(0.1f, 0.25f) : 0.1f;

    _valueToTween.OnTweenComplete = ResetRotation;
    _valueToTween.Play(_currentRotation.z, _angle, _tweenTime, Easing.EaseType.OutQuad, delay: 0);
  }

  private void ResetRotation()
  {
    _tweenTime = RandomAngles ? Random.Range(0.35f, 0.5f) : 0.35f;

    _valueToTween.OnTweenComplete = null;
    // With OnTweenComplete cleared, the chain ends after this return to zero.
    _valueToTween.Play(_currentRotation.z, 0, _tweenTime, Easing.EaseType.OutQuadBack, delay: 0);
  }

  private void OnValueChanged(float currentValue)
  {
    _currentRotation.z = currentValue;
    _transform.localEulerAngles = _currentRotation;
  }
}
