using System;
using Easing;
using UnityEngine;

public abstract class JellyTween : MonoBehaviour
{
    public delegate void TweenCompleteHandler();

    #region Public Fields

    public TweenCompleteHandler OnTweenComplete;

    public float TweenTime = 0.5f;

    #endregion

    #region Private Fields

    private const float BACK_OVERSHOOT = 1.70158f;

    private EaseType _easeType;
    private float _delay;
    private float _elapsed;
    private bool _ignoreTimeScale;

    #endregion

    #region Public Properties

    public bool IsFinished { get; private set; } = true;

    #endregion

    #region Public Methods

    public void Stop()
    {
        IsFinished = true;
    }

    private static float Evaluate(EaseType easeType, float t)
    {
        switch (easeType)
        {
            case EaseType.EaseIn:
            case EaseType.InQuad:
                return t * t;
            case EaseType.EaseOut:
            case EaseType.OutQuad:
            case EaseType.EaseOutQuad:
                return t * (2f - t);
            case EaseType.QuadInOut:
            case EaseType.InOutQuad:
            case EaseType.EaseInOutQuad:
                return InOut(t, 2f);
            case EaseType.EaseOutCubic:
            case EaseType.easeOutCubic:
                return 1f - Mathf.Pow(1f - t, 3f);
            case EaseType.EaseInOutCubic:
            case EaseType.CubicInOut:
                return InOut(t, 3f);
            case EaseType.EaseOutQuart:
            case EaseType.easeOutQuart:
                return 1f - Mathf.Pow(1f - t, 4f);
            case EaseType.EaseInOutQuart:
            case EaseType.easeInOutQuart:
                return InOut(t, 4f);
            case EaseType.QuintIn:
                return Mathf.Pow(t, 5f);
            case EaseType.Easing:
            case EaseType.EaseInOut:
            case EaseType.EaseInOutSine:
            case EaseType.easeInOutSine:
                return 0.5f - 0.5f * (float)Math.Cos(Math.PI * t);
            case EaseType.EaseOutBounce:
                return BounceOut(t);
            case EaseType.BackIn:
            case EaseType.OverShootEaseIn:
                return t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT);
            case EaseType.BackOut:
            case EaseType.OutBack:
            case EaseType.EaseOutBack:
            case EaseType.OverShootEaseOut:
            case EaseType.OutQuadBack:
                t -= 1f;
                return t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f;
            case EaseType.Spring:
            case EaseType.SPRING:
                return ((float)Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            default:
                return t;
        }
    }

    #endregion

    #region Protected Methods

    protected void StartTween(float time, EaseType easeType, float delay, bool ignoreTimeScale)
    {
        TweenTime = time;
        _easeType = easeType;
        _delay = delay;
        _ignoreTimeScale = ignoreTimeScale;
        _elapsed = 0f;
        IsFinished = false;
    }

    protected abstract void Apply(float easedProgress);

    #endregion

    #region Unity Messages

    protected virtual void Update()
    {
        if (IsFinished)
        {
            return;
        }

        float deltaTime = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= deltaTime;
            return;
        }

        _elapsed += deltaTime;
        float progress = TweenTime > 0f ? Mathf.Clamp01(_elapsed / TweenTime) : 1f;
        Apply(Evaluate(_easeType, progress));

        if (progress >= 1f)
        {
            IsFinished = true;
            if (OnTweenComplete != null)
            {
                OnTweenComplete();
            }
        }
    }

    #endregion

    #region Private Static Methods

    private static float InOut(float t, float power)
    {
        return t < 0.5f ? Mathf.Pow(2f * t, power) / 2f : 1f - Mathf.Pow(2f * (1f - t), power) / 2f;
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }

        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }

        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }

        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    #endregion
}
