/*
 * Bobs an object endlessly between its rest position and an offset from it by swapping the move
 * tween's completion callback between the outward and return legs.
 */
using I2.Loc;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class SpriteBouncer : MonoBehaviour
{
    #region Field

    public bool PlayOnEnable = false;

    public float TweenTime = 1f;
    public Vector3 RelativeTargetPosition;
    public Easing.EaseType EaseType;

    private MoveTween _moveTween;
    private Vector3 _initialPosition;
    private Transform _transform;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        _transform = transform;
        _moveTween = GetComponent<MoveTween>();

        _initialPosition = _transform.localPosition;
    }

    private void OnEnable()
    {
        if(PlayOnEnable)
            Play();
    }

    private void OnDisable()
    {
        // Snapping back to the rest position matters because Play offsets from the current
        // position, so re-enabling mid-tween would otherwise shift the whole bounce.
        _moveTween.Stop();
        Reset();
    }

    #endregion

    #region Tweening

    private void Play()
    {
        _moveTween.OnTweenComplete = OnTweenComplete;
        _moveTween.Play(_transform.localPosition + RelativeTargetPosition, TweenTime, EaseType, 0f, true);
    }

    private void OnTweenComplete()
    {
        _moveTween.OnTweenComplete = Play;
        _moveTween.Play(_initialPosition, TweenTime, EaseType, 0f, true);
    }

    private void Reset()
    {
        _transform.localPosition = _initialPosition;
    }

    #endregion
}
