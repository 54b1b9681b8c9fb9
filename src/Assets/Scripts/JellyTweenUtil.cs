public static class JellyTweenUtil
{
    public static void Play(ValueToTween tween, FloatTweenData data)
    {
        tween.Play(data.From, data.To, data.Time, data.EaseType);
    }

    public static void Play(VectorTween tween, VectorTweenData data)
    {
        tween.Play(data.Target, data.Time, data.EaseType, 0f, data.IsLocalTween);
    }
}
