/*
 * Drives a gold bucket display: a fill whose y scale follows a gold percentage, a pile-top object
 * that snaps to a marker transform, and a coin particle stream played when gold is claimed.
 * Percentages arrive either from IslandCashCollector's UpdateGoldPercentage event or from the
 * ValueToTween component during TweenPilePercentage. Both routes go through
 * OnUpdateGoldPercentage, which stores the value, resizes the fill and reports it to the gameplay
 * event bus. Start subscribes only once GameManager is initialised, and OnDestroy unsubscribes.
 * Show and Hide wait for their animation clip's length before calling back.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using UnityEngine;

[RequireComponent(typeof(ValueToTween))]
public class GoldBucket : JellySingleton<GoldBucket, GoldBucket> {
    private const string SHOW_ANIMATION = "Bucket Show";
    private const string HIDE_ANIMATION = "Bucket Hide";
    public Transform GoldFill;
    public Transform GoldPileTopPosition;
    public Transform GoldPileTop;
    public GameObject Bucket;
    public ParticleSystem CoinFlow;

    #region Member Fields

    public List<float> PileRotation = new List<float>();
    public float PileMaxHeight = 1.0f;
    public float ClaimParticlesMaxTime = 1.0f;
    public float ClaimParticlesMinTime = 2.0f;

    private ValueToTween _valueTween;
    private float _currentGoldPercentage;
    #endregion

    #region Update/Initialization Methods
    void Start() {
        // If the game manager isn't initialised, no events are subscribed and the pile keeps its
        // authored rotation.
        if (!GameManager.Instance.IsInit) {
            return;
        }
        if (PileRotation != null && PileRotation.Count > 0) {
            Vector3 angles = GoldPileTop.localEulerAngles;
            // Random.Range with ints excludes the upper bound, so every list index can be picked.
            angles.y = PileRotation[Random.Range(0, PileRotation.Count)];
            GoldPileTop.localEulerAngles = angles;
        }

        _valueTween = GetComponent<ValueToTween>();
        _valueTween.OnValueChanged += OnUpdateGoldPercentage;

        IslandCashCollector.Instance.UpdateGoldPercentage += OnUpdateGoldPercentage;
        IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;
    }
    #endregion

    protected override void OnDestroy() {
        if (IslandCashCollector.Instance != null) {
            IslandCashCollector.Instance.UpdateGoldPercentage -= OnUpdateGoldPercentage;
            IslandCashCollector.Instance.ClaimGoldSuccess -= OnClaimGoldSuccess;
        }
        base.OnDestroy();
    }


    #region Handlers
    private void OnClaimGoldSuccess(long amount) {
        // calculate cash to coins play time
        float normalizedValue = (float)amount / IslandCashCollector.Instance.GetGoldCapacity();
        float playTime = Mathf.Lerp(ClaimParticlesMinTime, ClaimParticlesMaxTime, normalizedValue);
        StartCoroutine(PlayCoinFlowParticle(playTime));
    }

    private IEnumerator PlayCoinFlowParticle(float duration) {
        CoinFlow.Play();
        // if the coins should play shorter than coinflow.startlifetime, cut the coinflow particle
        if (CoinFlow.startLifetime > duration) {
            yield return new WaitForSeconds(duration);
            CoinFlow.Stop();
            yield return new WaitForSeconds(CoinFlow.startLifetime - duration);
            GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, overrideCheck: true);
        } else {
            yield return new WaitForSeconds(CoinFlow.startLifetime);
            GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, overrideCheck: true);
            yield return new WaitForSeconds(duration - CoinFlow.startLifetime);
            CoinFlow.Stop();
        }
    }

    private void OnUpdateGoldPercentage(float percentage) {
        // Values arriving while disabled or locked are dropped, so _currentGoldPercentage keeps
        // its previous value.
        if (!enabled || IslandCashCollector.Instance.IsLocked) {
            return;
        }

        _currentGoldPercentage = percentage;
        SetGoldPileHeight(percentage);
        JellyServiceLocator.GameplayEventBus.ReportBucketGoldLevelChanged(percentage);
    }
    #endregion

    public void SetGoldPileHeight(float fillPercentage) {
        // The percentage is scaled and clamped: 1.3 with PileMaxHeight 1 becomes 1.0, and negative
        // values become 0.
        float height = fillPercentage * PileMaxHeight;
        float boundHeight = Mathf.Clamp(height, 0, PileMaxHeight);

        Vector3 localScale = GoldFill.localScale;
        localScale.y = boundHeight;
        GoldFill.localScale = localScale;

        // This runs after the scale write, so it reads the marker's position after the resize.
        SetPileTopPosition();
    }

    #region Private Methods
    private void SetPileTopPosition() {
        GoldPileTop.position = GoldPileTopPosition.position;
    }
    #endregion
    #region Handling Idle Animations

    public IEnumerator Show(System.Action callback = null) {
        GetComponent<Animation>().Play(SHOW_ANIMATION);

        yield return new WaitForSeconds(GetComponent<Animation>()[SHOW_ANIMATION].length);
        if (callback != null) {
            callback();
        }
    }

    public IEnumerator Hide(System.Action callback = null) {
        // Any running coin flow is cut and cleared, and cash is pushed at once instead of waiting
        // for the particle timing.
        ResetBucket();
        GetComponent<Animation>().Play(HIDE_ANIMATION);

        yield return new WaitForSeconds(GetComponent<Animation>()[HIDE_ANIMATION].length);
        if (callback != null) {
            callback();
        }
    }

    private void ResetBucket() {
        if (IslandCashCollector.Instance.IsLocked) {
            return;
        }

        if (CoinFlow.isPlaying) {
            CoinFlow.Stop();
            CoinFlow.Clear();
            GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, overrideCheck: true);
        }
    }
    #endregion

    #region Tweens
    public void TweenPilePercentage(float targetPercentage, float tweenTime, System.Action callback = null) {
        // The tween starts from the last accepted percentage, and each step feeds back through
        // OnUpdateGoldPercentage.
        _valueTween.Play(
            _currentGoldPercentage,
            targetPercentage,
            tweenTime,
            Easing.EaseType.Linear,
            0.0f);
        if (callback != null) {
            // The callback is timed by its own wait of tweenTime, not by the tween reporting
            // completion.
            StartCoroutine(InvokeAfterTween(tweenTime, callback));
        }
    }

    private IEnumerator InvokeAfterTween(float tweenTime, System.Action callback) {
        yield return new WaitForSeconds(tweenTime);
        callback();
    }
    #endregion

    public override void Init() { }

    #region Properties
    private CKMClient CkmClient {
        get {
            return JellyServiceLocator.CkmClient;
        }
    }
    #endregion

}
