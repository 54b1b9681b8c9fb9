using System.Collections;
using UnityEngine;
using MideRel.Extensions;

/// <summary>
/// This class is in charge of all of the visuals of the shield in the invasion sequence
/// </summary>
public class Shield : MonoBehaviour
{
    /// <summary>
    /// The object of the shield itself
    /// </summary>
    public GameObject ShieldObject;
    /// <summary>
    /// The cracks object that is shown on the shield
    /// </summary>
    public GameObject Cracks;
    /// <summary>
    /// The shatter particle
    /// </summary>
    public ParticleSystem GlassShatters;

    /// <summary>
    /// How much time will the shield rotation on visibility flag takes.
    /// </summary>
    public float ShieldRotationTime = 0.5f;

    private System.Collections.Hashtable _shieldTweenHT;
    private Vector3 _originalShieldPosition;
    private RotateTween _shieldRotateTween;

    private Material _shieldMat;

    private Color rimColor;
    private Color specColor;

    private float originalRimAlpha;
    private float originalSpecAlpha;

    private ValueToTween _valueToTween;

    private void Awake()
    {
        Cracks.SetActive(false);

        Cracks.GetComponent<Renderer>().material.renderQueue += 5000;

        _shieldRotateTween = ShieldObject.AddComponent<RotateTween>();
        _valueToTween = ShieldObject.AddComponent<ValueToTween>();

        _shieldMat = ShieldObject.GetComponent<Renderer>().material;

        rimColor = _shieldMat.GetColor("_RimColor");
        specColor = _shieldMat.GetColor("_SpecColor");

        originalRimAlpha = rimColor.a;
        originalSpecAlpha = specColor.a;

        _valueToTween.OnValueChanged += OnValueChanged;
    }

    /// <summary>
    /// This function plays the rotating shield animation
    /// </summary>
    public IEnumerator ShowShield()
    {
        if (!ShieldObject.activeSelf)
        {
            ShieldObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        ShieldObject.GetComponent<Renderer>().enabled = true;
        ShieldObject.transform.localEulerAngles = new Vector3(0, 0, -90);

        _shieldRotateTween.Play(Vector3.zero, ShieldRotationTime);
    }

    /// <summary>
    /// Shows the shield only by the visibility flag (for tutorial manager).
    /// <param name="fadeOutTime">The time for the shield fades out</param>
    /// </summary>
    public void FadeInOutShield(float fadeOutTime)
    {
        StartCoroutine(FadeShield(true, fadeOutTime));
    }

    /// <summary>
    /// Fades the shield its rim and spec color values from fully transperent to 
    /// its original color values
    /// </summary>
    public IEnumerator FadeShield(bool fadeIn, float fadeOutIn = 0.0f)
    {
        if (!ShieldObject.activeSelf)
        {
            ShieldObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        ShieldObject.GetComponent<Renderer>().enabled = true;

        if (fadeIn)
        {
            _valueToTween.OnValueChanged(0);
            _valueToTween.Play(0, 1, 0.5f, Easing.EaseType.EaseOutQuad);
            _valueToTween.OnTweenComplete = null;

            if (fadeOutIn > 0)
            {
                yield return new WaitForSeconds(fadeOutIn);

                StartCoroutine(FadeShield(false, 0));
            }
        }
        else
        {
            _valueToTween.OnValueChanged(1);
            _valueToTween.Play(1, 0, 0.5f, Easing.EaseType.EaseOutQuad);
            _valueToTween.OnTweenComplete = OnTweenComplete;
        }
    }

    private void OnTweenComplete()
    {
        ShieldObject.GetComponent<Renderer>().enabled = false;
        Cracks.SetActive(false);
    }

    private void OnValueChanged(float currentValue)
    {
        var newRimColor = rimColor;
        newRimColor.a = Mathf.Lerp(0, rimColor.a, currentValue);

        var newSpecColor = specColor;
        newSpecColor.a = Mathf.Lerp(0, specColor.a, currentValue);

        _shieldMat.SetColor("_RimColor", newRimColor);
        _shieldMat.SetColor("_SpecColor", newSpecColor);
    }

    public void HideShield()
    {
        ShieldObject.GetComponent<Renderer>().enabled = false;
        Cracks.SetActive(false);
    }

    public IEnumerator PlayHideAnimaiton()
    {
        if (!gameObject.activeInHierarchy)
        {
            HideShield();
            yield break;
        }
        yield return new WaitForSeconds(6);
        HideShield();
    }
}
