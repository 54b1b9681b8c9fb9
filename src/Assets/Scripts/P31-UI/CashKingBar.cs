/*
 * Shows the current cash king's name, cash and avatar in a bar that slides away and back whenever
 * that player or their cash changes. Start caches positions, fills the bar and subscribes to
 * player-state changes. ChangeCashKing plays the hide tween, OnHidCashKing refreshes the labels
 * and plays the show tween, and OnChangedCashKing ends the cycle and plays the change particles.
 * ShowParticles and HideParticles separately move the avatar and run the steal particles.
 */
using MideRel;
using strange.extensions.injector.api;
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(MoveTween))]
public class CashKingBar : JellySingleton<CashKingBar, CashKingBar>
{
    public exSpriteFont Name;
    public exSpriteFont Cash;
    public PlayerAvatar Avatar;
    public Vector3 HiddenPosition;
    /// <summary>
    /// Local position the avatar tweens to in ShowParticles.
    /// </summary>
    public Vector3 AvatarTargetPosition = new Vector3(2.35f, 10.5f, 0.7f);

    public VectorTweenData ShowCashKingTweenData;
    public VectorTweenData HideCashKingTweenData;

    public ParticleSystem CashKingChangeParticles;

    public ParticleSystem StealParticles;
    
    private Vector3 _initialPosition;
    private MoveTween _moveTween;
    private SimplePlayer _currentCK;
    private long _currentCash;

    private MoveTween _avatarMoveTween;
    private Vector3 _initialAvatarPosition;

    private CKMClient CkmClient { get { return JellyServiceLocator.CkmClient; } }
    
    
    //Prevent animation spamming
    private bool _isAnimating = false;

    private void Start()
    {
        // If the game is not initialised, nothing is cached, so _moveTween stays null and
        // ChangeCashKing's guard stops later changes.
        if (JellySingletonHolder<GameManager,GameManager>.Instance.IsInit == false)
        {
            return;
        }

        // The show tween targets the starting position, so every show returns the bar to where it
        // began.
        _initialPosition = ShowCashKingTweenData.Target = transform.localPosition;

        ShowCashKingTweenData.EaseType = HideCashKingTweenData.EaseType = Easing.EaseType.EaseOutBack;
        ShowCashKingTweenData.Time = HideCashKingTweenData.Time = 0.35f;

        _moveTween = GetComponent<MoveTween>();
        _avatarMoveTween = Avatar.GetComponent<MoveTween>();
        _initialAvatarPosition = Avatar.transform.localPosition;
        StealParticles.gameObject.SetActive(false);

        SetPlayer(CkmClient.LatestPlayerImage);

        CkmClient.OnPlayerStateChanged += OnPlayerStateChanged;
    }

    protected override void OnDestroy()
    {
        CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;

        base.OnDestroy();
    }

    private void OnPlayerStateChanged(Player player)
    {
        ChangeCashKing();
    }

    public void ChangeCashKing(bool testAnimation = false)
    {
        // Skipped when destroyed or inactive, already animating, before init, with no cash king
        // data or tween, away from the wheel, or when the name and cash are unchanged;
        // testAnimation forces the animation past every one of these checks.
        if (!this || !gameObject || !gameObject.activeSelf || _isAnimating || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit ||
            CkmClient.LatestPlayerImage == null || CkmClient.LatestPlayerImage.CashKing == null || _moveTween == null ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel ||
            (_currentCK != null && _currentCK.Name == CkmClient.LatestPlayerImage.CashKing.Name && _currentCash == CkmClient.LatestPlayerImage.CashKingCash))
        {
            if (!testAnimation)
            {
                return;
            }
        }

        var player = CkmClient.LatestPlayerImage;
        _currentCK = player.CashKing;
        _currentCash = player.CashKingCash;
        _isAnimating = true;

        JellySingletonHolder<AudioManager,AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.CashKingBarChange);
        // The handler is added here, but later steps assign OnTweenComplete with =, which replaces
        // every handler.
        _moveTween.OnTweenComplete += OnHidCashKing;
        // The hide target is relative to the current position: at (0,5,0) with HiddenPosition
        // (0,3,0) the bar moves to (0,8,0).
        HideCashKingTweenData.Target = transform.localPosition + HiddenPosition;
        JellyTweenUtil.Play(_moveTween, HideCashKingTweenData);
    }

    private void OnHidCashKing()
    {
        // Labels and avatar are swapped while the bar is off screen, and the show tween then
        // brings it back.
        SetPlayer(CkmClient.LatestPlayerImage);
        _moveTween.OnTweenComplete = OnChangedCashKing;
        JellyTweenUtil.Play(_moveTween, ShowCashKingTweenData);
    }

    private void OnChangedCashKing()
    {
        _isAnimating = false;
        _moveTween.OnTweenComplete = null;
        CashKingChangeParticles.Play();
    }

    private void SetPlayer(Player player)
    {
        if (gameObject == null)
        {
            return;
        }
        
        if(JellySingletonHolder<GameManager, GameManager>.Instance.IsInit == false)
        {
            return;
        }

        if (player.CashKing != null)
        {
            // A missing name is shown as "???".
            var playerName = player.CashKing.Name == null ? "???":player.CashKing.Name;
            _currentCK = player.CashKing;
            _currentCash = player.CashKingCash;

            Name.text = playerName;
            // "N0" adds group separators with no decimals, so 1234567 becomes "1,234,567" under an
            // English culture.
            Cash.text = player.CashKingCash.ToString("N0");

            Name.Commit();
            Cash.Commit();

            Avatar.SetProfile(player.CashKing, true, true, true);
        }
    }

    public IEnumerator ShowParticles(float delay)
    {
        // Any playing or paused run is stopped, and the particles are cleared, so each show starts
        // fresh.
        if (StealParticles.isPlaying || StealParticles.isPaused)
            StealParticles.Stop(true);
        
        StealParticles.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles, 0);
        // The avatar moves over 0.1 s, while the particles and sound wait for the given delay.
        _avatarMoveTween.Play(AvatarTargetPosition, 0.1f);

        StealParticles.gameObject.SetActive(true);

        yield return new WaitForSeconds(delay);
        JellySingletonHolder<AudioManager,AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealBadgeEffect);
        StealParticles.Play(true);
    }

    public void HideParticles()
    {
        StealParticles.Stop(true);
        StealParticles.gameObject.SetActive(false);
        // The avatar snaps straight back to the position cached in Start, without a tween.
        Avatar.transform.localPosition = _initialAvatarPosition;
    }

    public override void Init()
    {
    }
}
