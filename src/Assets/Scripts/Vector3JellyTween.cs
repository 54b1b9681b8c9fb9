using Easing;
using UnityEngine;

public static class Vector3JellyTween
{
    public static T Play<T>(GameObject target, Vector3 to, float time, EaseType easeType, float delay = 0f, bool isLocal = true) where T : VectorTween
    {
        T tween = target.GetComponent<T>();
        if (tween == null)
        {
            tween = target.AddComponent<T>();
        }

        tween.Play(to, time, easeType, delay, isLocal);
        return tween;
    }
}
