using Easing;

public class ValueToTween : JellyTween
{
    public delegate void ValueToHandler(float value);

    public ValueToHandler OnValueChanged;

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
        if (OnValueChanged != null)
        {
            OnValueChanged(_from + (_to - _from) * easedProgress);
        }
    }
}
