/*
 * Turns a quick press and release of the left mouse button into a directional swipe event. The
 * press stores the time and screen position. The release, if it is fast enough and far enough, is
 * sorted into one direction and passed to OnSwipe subscribers.
 */
using System;
using UnityEngine;

public class SwipeManager : JellySingleton<SwipeManager, SwipeManager>
{
    public enum SwipeDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    private float _clickTime;
    private Vector3 _click;

    public Action<SwipeDirection> OnSwipe;
    public float SwipeMaxTime = 0.5f;
    /// <summary>
    /// Measured in screen pixels, since both ends of the swipe come from Input.mousePosition.
    /// </summary>
    public float MinSwipeMagnitude = 100f;
    /// <summary>
    /// With 0.8 a swipe may be about 37 degrees off an axis; a 45-degree swipe scores about 0.71 on
    /// both axes and raises no event.
    /// </summary>
    public float SwipeMinDotProduct = 0.8f; //1.0 is perfect

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _clickTime = Time.time;
            _click = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // A slow release is dropped. For example, with SwipeMaxTime 0.5, a release 0.6 seconds
            // after the press is ignored.
            if (Time.time - _clickTime > SwipeMaxTime)
                return;

            var dir = Input.mousePosition - _click;

            //Cache - DotProduct sometimes doesn't work, when magnitude is zero.
            if (dir.magnitude < MinSwipeMagnitude)
            {
                return;
            }

            dir.Normalize();

            //UP
            float dot = Vector3.Dot(Vector3.up, dir);
            // The vertical axis is tested first, so if SwipeMinDotProduct is set below about 0.71
            // a diagonal swipe is reported as Up or Down.
            if (dot >= SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Up);
                return;
            }

            //DOWN
            if (dot <= -SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Down);
                return;
            }

            //RIGHT
            dot = Vector3.Dot(Vector3.right, dir);
            if (dot >= SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Right);
                return;
            }

            //LEFT
            if (dot <= -SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Left);
                return;
            }
        }
    }

    private void RaiseSwipeEvent(SwipeDirection direction)
    {
        // Without subscribers the swipe is dropped.
        if (OnSwipe != null)
        {
            OnSwipe(direction);
        }
    }

    public override void Init(){}
}
