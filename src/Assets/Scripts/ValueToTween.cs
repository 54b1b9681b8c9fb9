using System;
using Easing;
using MideRel.Extensions;

public class ValueToTween : AbstractTween
{
    public Action<float> OnValueChanged;

    private float _from;
    private float _to;

    public void Play(float from, float to, float time, EaseType easeType = EaseType.Linear, float delay = 0f, bool ignoreTimeScale = false)
    {
        _from = from;
        _to = to;
        StartTween(time, easeType, delay, ignoreTimeScale);
    }

    protected override void Apply(float easedProgress)
    {
        OnValueChanged.SafeInvoke(_from + (_to - _from) * easedProgress);
    }
}
