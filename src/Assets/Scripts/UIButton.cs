using UnityEngine;
using UnityEngine.Events;

public class UIButton : MonoBehaviour, ITouchable
{
    private const float PRESSED_SCALE = 0.9f;

    private Vector3 _releasedScale = Vector3.one;

    private bool _initialized;

    public UnityEvent OnClick = new UnityEvent();

    public bool Disabled { get; set; }

    public bool IsPressed { get; private set; }

    protected virtual void Awake()
    {
        // An owner that initialized the button first (AttackButtons) may have hidden it at a zero scale since.
        if (!_initialized)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        _initialized = true;
        _releasedScale = transform.localScale;
        IsPressed = false;
    }

    public virtual void OnTouch()
    {
        if (Disabled)
        {
            return;
        }

        IsPressed = true;
        transform.localScale = _releasedScale * PRESSED_SCALE;
    }

    public virtual void OnRelease()
    {
        if (!IsPressed)
        {
            return;
        }

        IsPressed = false;
        transform.localScale = _releasedScale;
        OnClick.Invoke();
    }
}
