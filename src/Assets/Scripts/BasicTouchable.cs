using System;
using MideRel.Extensions;
using UnityEngine;

public class BasicTouchable : MonoBehaviour, ITouchable
{
    public event Action OnTouched;
    public event Action OnReleased;

    public void OnTouch()
    {
        OnTouched.SafeInvoke();
    }

    public void OnRelease()
    {
        OnReleased.SafeInvoke();
    }
}
