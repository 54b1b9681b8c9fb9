/*
 * Animates a copy of the cash bar's player avatar from the bar's profile picture to a top-bar
 * position and scale, then re-parents it under the top menu. Init caches the transform, the tweens
 * and the starting scale. Show places the copy over the bar picture and swaps it in for the
 * original. MoveToTopBar moves it either at once or by two-second tweens, and the move tween's
 * completion re-parents it and hides the bar's particles. ResetState restores parent, position and
 * scale and swaps the original back in.
 */
using UnityEngine;
using MideRel;

[RequireComponent(typeof(MoveTween), typeof(ScaleTween))]
public class StealCashKingAvatar : JellySingleton<StealCashKingAvatar, StealCashKingAvatar>
{
    #region Members

    public Vector3 TargetScale = new Vector3(0.66f, 0.66f, 1);
    public Vector3 TargetScaleWeb = new Vector3(0.7f, 0.7f, 1);
    public Transform TargetPosition;
    public Transform TargetPositionWeb;
    public PlayerAvatar PlayerAvatar;

    private MoveTween _moveTween;
    private ScaleTween _scaleTween;

    private Vector3 _initialPosition;
    private Vector3 _initialScale;
    private Transform _initialParent;

    private Transform _transform;

    private Vector3 _targetScale;
    private Vector3 _targetPosition;

    #endregion

    #region JellySingleton

    public override void Init()
    {
        // Until the game manager reports initialization nothing is cached, so the other methods
        // rely on a later Init that gets past this check.
        if (!GameManager.Instance.IsInit)
            return;

        _transform = transform;
        _initialParent = _transform.parent;
        _moveTween = GetComponent<MoveTween>();
        _moveTween.OnTweenComplete = OnTweenComplete;
        _scaleTween = GetComponent<ScaleTween>();

        _initialScale = _transform.localScale;
        PlayerAvatar.gameObject.SetActive(false);

        _targetPosition = TargetPosition.position;
        _targetScale = TargetScale;
    }

    private void OnTweenComplete()
    {
        _transform.parent = TopMenu.Instance.transform;
        CashKingBar.Instance.HideParticles();
    }

    private void SetPosition()
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(CashKingBar.Instance.Avatar.ProfilePicture.transform.position);
        // Going through screen space maps the picture, as seen by the main camera, into the tk2d
        // camera's world at the target's depth; the result is also kept as the position ResetState
        // returns to.
        screen.z = _targetPosition.z;
        _transform.position = _initialPosition = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(screen);
    }

    #endregion

    #region Public Methods

    public void Show()
    {
        SetPosition();
        PlayerAvatar.gameObject.SetActive(true);
        PlayerAvatar.CopyProfile(CashKingBar.Instance.Avatar);
        CashKingBar.Instance.Avatar.gameObject.SetActive(false);
    }

    public void MoveToTopBar(bool instantanious = false)
    {
        _targetPosition = TargetPosition.position;

        // The instant path neither re-parents nor hides particles, unlike the tween completion;
        // PinToTopMenu does the re-parenting on its own.
        if (instantanious)
        {
            PlayerAvatar.gameObject.SetActive(true);
            transform.position = _targetPosition;
            transform.localScale = _targetScale;
            return;
        }

        _moveTween.Play(_targetPosition, 2, Easing.EaseType.EaseOutQuad, 0f, false);
        _scaleTween.Play(_targetScale, 2, Easing.EaseType.EaseOutQuad, 0f, false);
    }

    public void PinToTopMenu()
    {
        _transform.parent = TopMenu.Instance.transform;        
    }

    public void ResetState()
    {
        _transform.parent = _initialParent;
        _transform.position = _initialPosition;
        _transform.localScale = _initialScale;
        PlayerAvatar.gameObject.SetActive(false);
        CashKingBar.Instance.Avatar.gameObject.SetActive(true);
    }

    #endregion
}
