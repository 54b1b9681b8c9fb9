/*
 * Slides a panel between a closed and an open local position on X or Y, with progress from 0 to 1
 * lerped between the two. A touch starts a drag that Update follows until the mouse is released. A
 * quick release on the collider toggles the panel; any other release snaps it open at 0.4 progress
 * or more and closed below that. ValueToTween animates the remaining distance, and UpdateSlide
 * sets IsOpen and raises OnSlideFinish when progress reaches 0 or 1. Awake works out both
 * positions and the drag span from the sizes of LargestSprite and the collider.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
[RequireComponent(typeof(BoxCollider))]
public class DraggbleUI : MonoBehaviour, ITouchable
{
    public float SlideTime = 0.5f;
    public Easing.EaseType EaseType = Easing.EaseType.OverShootEaseOut;
    public bool IsVerticalDrag;
    public tk2dSprite LargestSprite;
    public float MinOffset;
    public float MaxTapTime = 0.5f;

    private BoxCollider _bookmarkCollider;
    private float _clickStartXScreenPos;
    private float _clickTime;
    private Vector3 _closedPos;
    private bool _isClicking;
    private float _clickStartPos;
    private float _maxExpansionTarget;
    private Vector3 _openPos;
    private ValueToTween _valueToTween;

    public bool IsOpen { get; private set; }

    public float MaxExpansionTarget
    {
        get { return _maxExpansionTarget; }
    }

    public float CurrentSlideProgress { get; private set; }

    public event Action<bool> OnSlideFinish;

    public event Action OnSlideStarted;

    public event Action<float> OnUpdateSlide;

    public void OnTouch()
    {
        if (enabled == false)
            return;

        _clickTime = Time.time;

        _isClicking = true;

        _clickStartPos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;
    }

    /// <summary>
    /// The release is detected in Update through GetMouseButtonUp, not here.
    /// </summary>
    public void OnRelease()
    {
    }

    protected virtual void Awake()
    {
        _bookmarkCollider = GetComponent<BoxCollider>();
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;

        if (IsVerticalDrag)
        {
            // This ratio converts world height into screen pixels, so the vertical drag span can
            // be compared with mouse positions.
            float scaleFactor = (float)Screen.height / tk2dCamera.Instance.nativeResolutionHeight;
            

            float customClosedPosOffset = 0;
            if (MinOffset > 0)
            {
                // MinOffset takes effect only when the screen height left after MinOffset is
                // smaller than the sprite's height.
                if (tk2dCamera.Instance.ScreenExtents.height - MinOffset < LargestSprite.GetBounds().size.y)
                {
                    customClosedPosOffset = -MinOffset;
                }
            }
            
            _closedPos = transform.localPosition;
            _openPos = new Vector3(_closedPos.x, customClosedPosOffset, _closedPos.z);


            // For example, a sprite height of 400, a collider height of 50, no offset and a scale
            // of 1.5 give (400 − 100) × 1.5 = 450 pixels.
            _maxExpansionTarget = (LargestSprite.GetBounds().size.y +  (customClosedPosOffset !=0? customClosedPosOffset : _bookmarkCollider.size.y * -2)) * scaleFactor;
        }
        else
        {
            // The closed x hides everything except the collider's width; a 300-wide sprite with a
            // 40-wide collider closes at −260.
            _closedPos = new Vector3(-(LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x),
                                     transform.localPosition.y,
                                     transform.localPosition.z);
            _openPos = new Vector3(0, _closedPos.y, _closedPos.z);
            // The horizontal span stays in local units without screen scaling, while the drag in
            // Update uses raw mouse pixels.
            _maxExpansionTarget = (LargestSprite.GetBounds().size.x - _bookmarkCollider.size.x);
        }

    }

    private void Update()
    {
        if (_isClicking == false)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            if (Time.time - _clickTime <= MaxTapTime)
            {
                // Only a quick release that hits this bookmark collider toggles the panel; the
                // click sound plays for any quick release.
                GameObject obj = MouseHelper.GetRaycastHitGameObject(Input.mousePosition, tk2dCamera.Instance.GetComponent<Camera>(), -1);

                 JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick, false, 0, 1);


                if (obj != null && obj.GetComponent<Collider>() == _bookmarkCollider)
                {
                    OnSlideStarted.SafeInvoke();
                    Slide();
                }
                else
                {
                    CompleteSlide();
                }
            }
            else
            {
                CompleteSlide();
            }

            _isClicking = false;
        }
        else
        {
            float clickStartPos = IsVerticalDrag ? Input.mousePosition.y : Input.mousePosition.x;
            
            if (IsOpen)
                UpdateSlide((clickStartPos + (_maxExpansionTarget - _clickStartPos)) / _maxExpansionTarget, false);
            else
                UpdateSlide((clickStartPos - _clickStartPos) / (_maxExpansionTarget - _clickStartPos), false);
        }
    }

    private void CompleteSlide()
    {
        // A release that is not treated as a tap opens the panel at 0.4 progress or more and
        // closes it below that.
        if (CurrentSlideProgress >= 0.4f)
            Slide(true);
        else
            Slide(false);
    }

    private void OnValueChanged(float currentValue)
    {
        UpdateSlide(currentValue);
    }

    public void UpdateSlide(float newSlideValue, bool updateState = true)
    {
        newSlideValue = Mathf.Clamp01(newSlideValue);

        // Listeners receive the change since the last call, not the absolute progress, so this
        // delta is taken before the progress is stored.
        float deltaSlideValue = newSlideValue - CurrentSlideProgress;

        transform.localPosition = Vector3.Lerp(_closedPos, _openPos, newSlideValue);

        CurrentSlideProgress = newSlideValue;

        if (OnUpdateSlide != null)
            OnUpdateSlide(deltaSlideValue);

        if (updateState)
        {
            // Only the endpoints change the state and stop the tween; values in between just move
            // the panel.
            if (newSlideValue <= 0)
            {
                IsOpen = false;

                if (OnSlideFinish != null)
                    OnSlideFinish(false);

                _valueToTween.Stop();
            }
            else if (newSlideValue >= 1)
            {
                IsOpen = true;

                if (OnSlideFinish != null)
                    OnSlideFinish(true);

                _valueToTween.Stop();
            }
        }
    }

    public void Slide(bool isOpen)
    {
        if (isOpen == false)
            _valueToTween.Play(CurrentSlideProgress, 0, SlideTime, EaseType);
        else
            _valueToTween.Play(CurrentSlideProgress, 1, SlideTime, EaseType);

        // IsOpen changes at once, before the tween reaches its end.
        IsOpen = isOpen;
    }

    public void Slide()
    {
        Slide(!IsOpen);
    }

    public void SlideOpen()
    {
        Slide(true);
    }

    public IEnumerator WaitSlideClose()
    {
        Slide(false);
        // This waits SlideTime, not the tween's completion callback.
        yield return new WaitForSeconds(SlideTime);
    }

    public IEnumerator WaitSlideOpen()
    {
        Slide(true);
        yield return new WaitForSeconds(SlideTime);
    }
}
