/*
 * Lets a handle be dragged horizontally along a bar whose fill sprite scales with the handle's
 * position, and reports the position as a value from 0 to 1. Touching the handle makes Update
 * follow the mouse x in the tk2d camera's world. Release comes either from the handle or from the
 * mouse button going up, and both raise OnSliderRelease. UpdatePercentage is the shared path for
 * drags and for outside callers.
 */
using UnityEngine;
using System;

/// <summary>
/// A class that takes the button GO and sets it's position so it's still and conform
/// </summary>
public class Slider : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Interface
    /// </summary>
    public Transform ButtonStart;
    public BasicTouchable Button;
    public tk2dSprite Fill;

    // Event
    public Action<float> OnSliderPercentChange;
    public Action OnSliderRelease;

    /// <summary>
    /// Start is 0, up to 1
    /// </summary>
    public float CurrentPercent { get; private set; }

    // Internals
    private float _startX;
    private float _endX;
    private float _fullFill;
    private float _fillMaxScale;
    private bool _isTouching;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        Button.OnTouched += OnButtonTouched;
        Button.OnReleased += OnButtonReleased;

        UpdateButtonVariables();
    }

    #endregion

    #region Button

    private void OnButtonTouched()
    {
        _isTouching = true;

        UpdateButtonVariables();
    }

    private void OnButtonReleased()
    {
        _isTouching = false;

        if (OnSliderRelease != null)
            OnSliderRelease();
    }

    #endregion

    #region Update

    private void Update()
    {
        if (!_isTouching)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            _isTouching = false;

            if (OnSliderRelease != null)
                OnSliderRelease();
            return;
        }
        Vector3 mousePosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        // With a start of 2 and an end of 6, a mouse x of 5 gives 0.75; positions past either end
        // are clamped, so the value stays within 0 to 1.
        float position = Mathf.Clamp(mousePosition.x, _startX, _endX);
        Vector3 oldPosition = Button.transform.position;
        oldPosition.x = position;
        Button.transform.position = oldPosition;

        UpdatePercentage((position - _startX) / (_endX - _startX));
    }

    /// <summary>
    /// Sets all of the variables that depend on distance, use when the start position or scaling changes
    /// </summary>
    private void UpdateButtonVariables()
    {
        // A zero width means the fill has not been measured yet: the first call records the fill's
        // full width and scale, then collapses the fill, so the handle's travel equals the fill's
        // full width.
        if (_fullFill == 0)
        {
            _fullFill = Fill.GetBounds().size.x;
            _fillMaxScale = Fill.scale.x;
            Fill.scale = new Vector3(0, 1);
        }
        _startX = ButtonStart.position.x;
        _endX = _startX + _fullFill;
    }

    /// <summary>
    /// Value in range [0 -  1]
    /// </summary>
    /// <param name="percentage"></param>
    /// <param name="moveHandle"></param>
    public void UpdatePercentage(float percentage, bool moveHandle = false, bool callRelease = false)
    {
        if (moveHandle)
        {
            UpdateButtonVariables();
            Vector3 newPosition = Button.transform.position;
            newPosition.x = Mathf.Lerp(_startX, _endX, percentage);
            Button.transform.position = newPosition;
        }

        // Fill scale is not clamped, but Lerp clamps the handle position; the change event fires
        // before CurrentPercent is updated, so handlers that read it still see the previous value.
        Fill.scale = new Vector3(_fillMaxScale * percentage, 1);

        if (OnSliderPercentChange != null)
            OnSliderPercentChange(percentage);

        CurrentPercent = percentage;
        if (callRelease && OnSliderRelease != null)
            OnSliderRelease();
    }

    #endregion
}
