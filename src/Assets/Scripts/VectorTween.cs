using Easing;
using UnityEngine;

public abstract class VectorTween : JellyTween
{
    private Vector3 _from;
    private Vector3 _to;

    protected bool IsLocal { get; private set; }

    public Vector3 Target;

    protected abstract Vector3 Value { get; set; }

    public void Play()
    {
        Play(Target);
    }

    public void Play(Vector3 target)
    {
        Play(target, TweenTime);
    }

    public void Play(Vector3 target, float time, EaseType easeType = EaseType.Linear, float delay = 0f, bool isLocal = true)
    {
        IsLocal = isLocal;
        _from = Value;
        _to = target;
        StartTween(time, easeType, delay, false);
    }

    protected override void Apply(float easedProgress)
    {
        Value = _from + (_to - _from) * easedProgress;
    }
}
