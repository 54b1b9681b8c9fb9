using System;
using MideRel;
using UnityEngine;

public abstract class Scrollable : MonoBehaviour, ITouchable
{
    public Transform ScrollContent;
    public float VelocityDamping = 0.9f;

    protected Vector2 MaxDrag;
    protected Vector2 MinDrag;
    protected float MaxWidth;
    protected Vector2 LastScrollDelta;
    protected bool ScrollVelocityOn;

    private bool _isDragging;
    private Vector2 _lastTouchPosition;

    public event Action<float> ScrollRatioChanged;

    public virtual void OnTouch()
    {
        if (!CanScroll())
        {
            return;
        }

        _isDragging = true;
        ScrollVelocityOn = false;
        _lastTouchPosition = Input.mousePosition;
    }

    public virtual void OnRelease()
    {
        _isDragging = false;
        ScrollVelocityOn = true;
    }

    public virtual void UpdateScroll(Vector2 scrollDelta, bool cancelVelocity = true)
    {
        if (cancelVelocity)
        {
            ScrollVelocityOn = false;
        }

        LastScrollDelta = scrollDelta;
        Vector3 start = ScrollContent.localPosition;
        Vector3 position = start;
        position.x = Mathf.Clamp(position.x + scrollDelta.x, MinDrag.x, MaxDrag.x);
        position.y = Mathf.Clamp(position.y + scrollDelta.y, MinDrag.y, MaxDrag.y);
        MoveContent(start, position);
    }

    protected virtual bool CanScroll()
    {
        return true;
    }

    protected virtual void OnScrollEnd(Vector3 delta)
    {
    }

    protected void UpdateScrollRatio(float ratio)
    {
        Vector3 start = ScrollContent.localPosition;
        MoveContent(start, new Vector3(Mathf.Lerp(MaxDrag.x, MinDrag.x, ratio), Mathf.Lerp(MaxDrag.y, MinDrag.y, ratio), start.z));
    }

    protected virtual void Update()
    {
        if (_isDragging)
        {
            if (Input.GetMouseButtonUp(0))
            {
                OnRelease();
                return;
            }

            Vector2 touchPosition = Input.mousePosition;
            UpdateScroll(touchPosition - _lastTouchPosition);
            _lastTouchPosition = touchPosition;
        }
        else if (ScrollVelocityOn)
        {
            UpdateScroll(LastScrollDelta * VelocityDamping, false);
            if (LastScrollDelta.magnitude < 0.01f)
            {
                ScrollVelocityOn = false;
            }
        }
    }

    private void MoveContent(Vector3 start, Vector3 position)
    {
        ScrollContent.localPosition = position;
        if (ScrollRatioChanged != null)
        {
            float ratio = MaxDrag.x != MinDrag.x ? position.x.Remap01(MaxDrag.x, MinDrag.x) : position.y.Remap01(MaxDrag.y, MinDrag.y);
            ScrollRatioChanged(ratio);
        }

        OnScrollEnd(position - start);
    }
}
