/*
 * Flies a star from a start point to a target and then reports the star as collected to GUIManager
 * and TutorialManager. ValueToTween produces a value from 0 to 1, the TweenEffect curve reshapes
 * it, and UpdatePos places the star along the straight line between the two points. A star that is
 * not a GUI star finishes at once, without flying, unless the view is MyIslandView and the island
 * shop is closed. A GUI star first scales up from zero, and its flight is delayed by GUIDelay.
 */
using MideRel;
using MideRel.Utils;
using UnityEngine;

public class FlyingStar : MonoBehaviour
{
    public AnimationCurve TweenEffect;

    public float TweenTime = 1.0f;
    public float GUIDelay = 0.7f;
    public Easing.EaseType GUIScaleEase = Easing.EaseType.OverShootEaseIn;

    private float _distance;
    private Vector3 _finalPos;
    private bool _isPlayingAnimation;
    private Vector3 _startPos;
    private ValueToTween _valueTween;
    private ScaleTween _scaleTween;

    private void Awake()
    {
        _scaleTween = gameObject.AddComponent<ScaleTween>();
        _valueTween = GetComponent<ValueToTween>();

        // Awake wires these callbacks, so it has to run before Play.
        _valueTween.OnValueChanged = UpdatePos;
        _valueTween.OnTweenComplete = StarReachedEnd;
    }

    public void StarReachedEnd()
    {
        _isPlayingAnimation = false;
        gameObject.SetActive(false);

        JellySingletonHolder<GUIManager, GUIManager>.Instance.StarWonPS.Play();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateStars();
        TutorialManager.Instance.OnStarCollected();
    }

    private void UpdatePos(float currentValue)
    {
        float displacementRatio = TweenEffect.Evaluate(currentValue);

        // MoveTowards clamps at _finalPos, so a curve value above 1 keeps the star at the target;
        // for example, with a distance of 10 and a ratio of 0.5 the star sits 5 units along the
        // line.
        transform.position = Vector3.MoveTowards(_startPos, _finalPos, displacementRatio * _distance);
    }

    public void Play(Vector3 starStartPos, Vector3 finalPos, bool isGuiStar = false)
    {
        Play(starStartPos, finalPos, TweenTime, isGuiStar);
    }

    public void Play(Vector3 starStartPos, Vector3 finalPos, float tweenTime, bool isGuiStar = false)
    {
        if (isGuiStar == false)
        {
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView
                || JellyServiceLocator.IslandShop.IsOpen) // To prevent the stars from being visible when the Shop is open
            {
                StarReachedEnd();
                return;
            }
        }

        // Restarting during a flight completes the earlier star first, so that star is still
        // counted as collected.
        if (_isPlayingAnimation == true)
            StarReachedEnd();

        _finalPos = finalPos;
        _isPlayingAnimation = true;
        gameObject.SetActive(true);

        if(isGuiStar == false)
            starStartPos.z = _finalPos.z;
        else
        {
            // The star's current local scale becomes the scale-up target before the scale is reset
            // to zero.
            var starFinalScale = transform.localScale;
            transform.localScale = Vector3.zero;
            _scaleTween.Play(starFinalScale, GUIDelay, GUIScaleEase, 0, true);
            // Invoke looks the method up by its name string, so renaming PlayStarGainedSound would
            // silently stop the sound.
            Invoke("PlayStarGainedSound", GUIDelay);
        }
            
        _startPos = transform.position = starStartPos;

        _distance = Vector3.Magnitude(_startPos - _finalPos);

        // For GUI stars the movement waits GUIDelay, so the scale-up and the flight do not
        // overlap.
        _valueTween.Play(0, 1, tweenTime, Easing.EaseType.OverShootEaseOut, isGuiStar ? GUIDelay : 0);
    }

    private void PlayStarGainedSound()
    {
         JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StarGain, false, 0, 1.0f);
    }
}
