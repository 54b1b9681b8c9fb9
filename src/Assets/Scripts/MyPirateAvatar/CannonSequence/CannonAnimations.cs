using System;
using System.Collections;
using MideRel.Extensions;
using RSG;
using TMPro;
using UnityEngine;

/// <summary>
/// This class controls all the visual actions of the cannon
/// </summary>
[RequireComponent(typeof (MoveTween))]
public class CannonAnimations : JellySingleton<CannonAnimations, CannonAnimations>
{
    /// <summary>
    /// This event is called when the cannon begins hiding.
    /// </summary>
    public event Action CannonBeginsHiding;
    /// <summary>
    /// This event is called when the cannon completely disappears and is no longer visible.
    /// </summary>
    public event Action CannonCompletelyHidden;

    /// <summary>
    /// The cannon that shoots ball similation.
    /// </summary>
    public GameObject CannonBall;
    /// <summary>
    /// The position of the cannon's mouth
    /// </summary>
    public Transform CannonShootPosition;
    /// <summary>
    /// The bang cannon when the result arrived
    /// </summary>
    public GameObject CannonBang;
    /// <summary>
    /// The spark of the cannon
    /// </summary>
    public ParticleSystem CannonSpark;

    [SerializeField]
    private GameObject _cannonMultiplierIndicator;
    [SerializeField]
    private TextMeshPro _cannonMultiplierLabel;

    /// <summary>
    /// Additional cannon height
    /// </summary>
    public Vector3 ShowAddition = new Vector3(0, 1.5f, 0);
    /// <summary>
    /// Cannon's show animation time
    /// </summary>
    public float ShowTime = 1.0f;
    /// <summary>
    /// Cannon ball fly time
    /// </summary>
    public float CannonBallFlyTime = 1.5f;
    /// <summary>
    /// Cannon ball falls arch
    /// </summary>
    public float CannonBallCurveHeight = 20;

    private const string SHOW_ANIMATION = "Cannon Rise";
    private const string BALL_ANIMATION = "Ball Movement";
    private const string FIRE_ANIMATION = "Fire";

    private MoveTween _moveTween;
    private Vector3 _startPos;
    private readonly PromiseTimer _promiseTimer = new PromiseTimer();
    private Promise _showCannonPromise = new Promise();
    private Animation _cannonAnimation;

    private Renderer[] _renderers; 

    /// <summary>
    /// Init components
    /// </summary>
    public override void Init()
    {
        _startPos = transform.localPosition;
        _renderers = GetComponentsInChildren<Renderer>();

    }

    /// <summary>
    /// MonoBehaviour method 
    /// </summary>
    protected void Start()
    {
        _moveTween = GetComponent<MoveTween>();
        _cannonAnimation = GetComponent<Animation>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Animates The cannon's show
    /// </summary>
    /// <returns></returns>
    public IPromise ShowCannon()
    {
        gameObject.SetActive(true);

        //by doing this all the child renderers will turn on.
        foreach (var rend in _renderers)
        {
            rend.enabled = true;
        }

        _showCannonPromise = new Promise();
        _moveTween.OnTweenComplete = OnShowTweenComplete;
        _moveTween.Play(transform.localPosition + ShowAddition, ShowTime);

        _promiseTimer.WaitFor(0.15f).Then(() =>
        {
            _cannonAnimation.Stop();
            _cannonAnimation.Play(SHOW_ANIMATION);
        });

        return _showCannonPromise;
    }

    /// <summary>
    /// Animates the cannon ball loading
    /// </summary>
    public IPromise PlayCannonLoad()
    {
        _cannonAnimation.Stop();
        _cannonAnimation.Play(BALL_ANIMATION);
        return _promiseTimer.WaitFor(0.3f);
    }

    /// <summary>
    /// Reset cannon
    /// </summary>
    public void ResetCannonBall()
    {
        DestroyImmediate(CannonBall.GetComponent<iTween>());
        CannonBall.transform.localPosition = Vector3.zero;
        CannonBall.SetActive(false);
    }

    /// <summary>
    /// Animates The cannon's hide
    /// </summary>
    public void HideCannon()
    {
        CannonBeginsHiding.SafeInvoke();
        _moveTween.OnTweenComplete = OnHideTweenComplete;
        _moveTween.Play(transform.localPosition - ShowAddition * 3, ShowTime);
    }

    public void SetCannonMultiplierIndicator(int multiplier)
    {
        if (multiplier <= 1)
        {
            _cannonMultiplierIndicator.SetActive(false);
        }
        else
        {
            _cannonMultiplierIndicator.SetActive(true);
            _cannonMultiplierLabel.text = string.Format("x{0}", multiplier);
        }
    }

    private void OnHideTweenComplete()
    {
        foreach (var rend in _renderers)
        {
            rend.enabled = false;
        }
        CannonCompletelyHidden.SafeInvoke();
        transform.localPosition = _startPos;
        Invoke("Disable", Time.fixedDeltaTime);
    }

    private void Disable()
    {
        CannonBang.SetActive(false);
        gameObject.SetActive(false);
    }

    protected void Update()
    {
        _promiseTimer.Update(Time.deltaTime);
    }

    private void OnShowTweenComplete()
    {
        if (_showCannonPromise.CurState != PromiseState.Rejected && _showCannonPromise.CurState != PromiseState.Resolved)
        {
            _showCannonPromise.Resolve();
        }
    }

    /// <summary>
    /// Coroutine than runs the cannon spark 
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowCannonSpark()
    {
        CannonSpark.Play(true);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparksStart);
        yield return new WaitForSeconds(AudioManager.Instance.GetFXLength(AudioManager.SoundFXType.AttackSparksStart));
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparkLoop, true);
    }

    /// <summary>
    /// Stops the cannon spark
    /// </summary>
    public void HideCannonSpark()
    {
        CannonSpark.Stop(true);
    }

    /// <summary>
    /// activate the cannon bang
    /// </summary>
    public void ShowCannonBang()
    {
        CannonBang.SetActive(true);
    }
}
