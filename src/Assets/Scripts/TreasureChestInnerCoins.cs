/*
 * Moves and shrinks a chest's coins away. Awake stores the starting local position and caches both
 * required tweens. Hide then starts the move toward FinalDist and the scale toward FinalScale with
 * the same time, ease and delay, so both run together.
 */
using Easing;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
[RequireComponent(typeof(ScaleTween))]
public class TreasureChestInnerCoins : MonoBehaviour
{
    public Vector3 FinalDist;

    public Vector3 FinalScale;

    public float HideTime = 0.5f;

    public float HideDelay = 0.2f;

    public EaseType HideEase = EaseType.Linear;

    public GameObject GlowEffect;

    private Vector3 _defaultPos;

    private MoveTween _moveTween;
    private ScaleTween _scaleTween;

    private void Awake()
    {
        // This is captured before any Hide tween runs, so Reset can restore the layout position.
        _defaultPos = transform.localPosition;

        _moveTween = GetComponent<MoveTween>();
        _scaleTween = GetComponent<ScaleTween>();
    }

    public void Hide()
    {
        _moveTween.Play(FinalDist, HideTime, HideEase, HideDelay, true);
        _scaleTween.Play(FinalScale, HideTime, HideEase, HideDelay, true);
    }

    private void Reset()
    {
        transform.localPosition = _defaultPos;
    }
}
