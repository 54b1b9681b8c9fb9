using System;
using Easing;
using UnityEngine;

[Serializable]
public class VectorTweenData
{
    public Vector3 Target;
    public float Time;
    public EaseType EaseType;
    public bool IsLocalTween = true;
}
