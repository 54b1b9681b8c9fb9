/*
 * Fades a glow's material alpha through a ValueToTween and pulses its scale from the GlowPulse
 * curve while the component is enabled. Init caches the material, colour and tween on first use
 * and hooks the tween's value callback. SetHandleGlowVisibility enables the component and tweens
 * alpha toward 1 or 0 over 0.3s. After a fade-out completes, the component disables itself, which
 * stops the pulse.
 */
using UnityEngine;
using MideRel;

[RequireComponent(typeof(ValueToTween))]
public class HandleGlow : MonoBehaviour
{
    public AnimationCurve GlowPulse;

    private ValueToTween _handleGlowValueTween;

    private Material material;

    private bool _isInit = false;
    private float _pulseTime;
    private Color color;
    private Transform _transform;

    void Init()
    {
        if (_isInit) return;
        material = GetComponent<Renderer>().material;
        color = material.color;
        _transform = transform;

        _handleGlowValueTween = GetComponent<ValueToTween>();
        _handleGlowValueTween.OnValueChanged += OnHandleGlowValueChanged;

        _isInit = true;
    }

    void Update()
    {
        _pulseTime += Time.deltaTime;
        // _pulseTime is never reset, so whether the pulse repeats depends on the curve's wrap
        // mode.
        _transform.localScale = Vector3.one * GlowPulse.Evaluate(_pulseTime);
    }

    private void OnHandleGlowValueChanged(float currentValue)
    {
        // Edits the cached colour copy and assigns it back, because Material.color returns a
        // struct copy.
        color.a = currentValue;
        material.color = color;
    }

    public void SetHandleGlowVisibility(bool visible)
    {
        Init();

        var alpha = material.color.a;

        // Does nothing when alpha is already at the target. For example, a call with visible true
        // at alpha 1 starts no tween.
        if (visible && alpha >= 1f) return;
        if(!visible && alpha <= 0f) return;

        enabled = true;
        // The completion handler is added only for fade-outs and removes itself, so it runs once
        // per fade-out.
        if (!visible) _handleGlowValueTween.OnTweenComplete += OnTweenComplete;
        _handleGlowValueTween.Play(alpha, visible? 1 : 0, 0.3f, Easing.EaseType.EaseOutBounce);
    }

    private void OnTweenComplete()
    {
        enabled = false;
        _handleGlowValueTween.OnTweenComplete -= OnTweenComplete;
    }
}
