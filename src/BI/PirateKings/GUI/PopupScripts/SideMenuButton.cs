/*
 * Touchable button that shrinks and tints its sprite through a tween while pressed, then forwards
 * a named message to a receiver object. A touch plays the tween from 0 to 1, a left mouse-up seen
 * in Update plays it back from 1 to 0, and a release sends the message after ScaleTime so the
 * press animation can finish first.
 */
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
public class SideMenuButton : MonoBehaviour, ITouchable
{
    public GameObject Receiver;
    public string Function;
    public float TargetScale = .9f;
    public float ScaleTime = .05f;
    public Color PressedColor = Color.white;

    private bool _isPressed;
    private tk2dSprite _sprite;
    private Vector3 _targetScaleVector;
    private ValueToTween _valueToTween;

    private void Start()
    {
        _sprite = GetComponent<tk2dSprite>();
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;
        _valueToTween.OnTweenComplete += OnTweenComplete;

        _targetScaleVector = Vector3.one * TargetScale;
    }

    private void OnValueChanged(float currentValue)
    {
        // Tween value 0 gives full scale and white, 1 gives TargetScale and PressedColor; e.g. 0.5
        // with the default 0.9 gives a scale of 0.95.
        _sprite.scale = Vector3.Lerp(Vector3.one, _targetScaleVector, currentValue);
        _sprite.color = Color.Lerp(Color.white, PressedColor, currentValue);
    }

    private void OnTweenComplete()
    {
        
    }

    private void Update()
    {
        if (_isPressed && Input.GetMouseButtonUp(0))
        {
            _isPressed = false;
            _valueToTween.Play(1f, 0f, ScaleTime);
        }
    }

    public void OnTouch()
    {
        _isPressed = true;
        _valueToTween.Play(0, 1f, ScaleTime);
    }

    public void OnRelease()
    {
        // Invoke finds the private SendMessage method by name and calls it after ScaleTime
        // seconds.
        Invoke("SendMessage", ScaleTime);
    }

    private void SendMessage()
    {
        // Nothing is sent when no receiver or function name is set.
        if (Receiver != null && !string.IsNullOrEmpty(Function))
        {
            Receiver.SendMessage(Function);
        }
    }
}
