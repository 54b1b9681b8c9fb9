/*
 * Scrolls a wave texture across this object's material while a ValueToTween runs. Awake hooks the
 * tween callbacks and hides the object, Play resets the offset, shows the object and starts the
 * tween at frame end, and completion hides it again.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ValueToTween))]
public class IslandShowWaves : MonoBehaviour 
{
    public FloatTweenData TweenParams;
    public float XValueMult;

    private ValueToTween _valueToTween;
    private Material _material;

    private void Awake() {
        _material = GetComponent<Renderer>().material;
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;
        _valueToTween.OnTweenComplete += OnTweenComplete;
        gameObject.SetActive(false);
    }

    public IEnumerator Play() 
    {
        // Play can run before Awake has cached the material, so it fetches the material here if
        // needed.
        if(_material == null)
        {
            _material = GetComponent<Renderer>().material;
        }
        ResetMaterialOffset();
        gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        PlayTween();
    }

    void PlayTween() 
    {
        JellyTweenUtil.Play(_valueToTween, TweenParams);
    }

    void ResetMaterialOffset() {
        _material.SetTextureOffset("_MainTex", Vector2.zero);
    }

    /// <summary>
    /// Each tween value v sets the offset to (v * XValueMult, v). For example, v = 0.5 with a
    /// multiplier of 2 gives (1, 0.5).
    /// </summary>
    void OnValueChanged(float currentValue)
    {
        _material.SetTextureOffset("_MainTex", new Vector2(currentValue * XValueMult, currentValue));
    }

    void OnTweenComplete()
    {
        gameObject.SetActive(false);
    }
}
