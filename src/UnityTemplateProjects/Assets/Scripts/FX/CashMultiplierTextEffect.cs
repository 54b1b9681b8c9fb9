/*
 * Shows an "xN" multiplier label and plays one of two animator effects, handing back a promise
 * that resolves when the matching animator state reports its exit. Start registers one exit
 * callback per effect with an AnimatorEventTriggersController, keyed by behaviour state name. Each
 * Play method makes a fresh promise, writes the label and fires a trigger. The exit handler then
 * clears the label and resolves that promise. Both effects share the one label, and OnDestroy
 * disposes the controller.
 */
using Experiments.PirateKings.Animation;
using RSG;
using TMPro;
using UnityEngine;

public class CashMultiplierTextEffect : MonoBehaviour
{
    private const string ATTACK_MULTIPLIER_EFFECT_TRIGGER_NAME = "PlayAttackMultiplierEffect";
    private const string PLAY_ATTACK_MULTIPLIER_EFFECT_BEHAVIOUR_STATE_NAME = "AttackMultiplierEffectPlayed";
    private const string STEAL_MULTIPLIER_EFFECT_TRIGGER_NAME = "PlayStealMultiplierEffect";
    private const string PLAY_STEAL_MULTIPLIER_EFFECT_BEHAVIOUR_STATE_NAME = "StealMultiplierEffectPlayed";

    [SerializeField]
    private TextMeshProUGUI _multiplierText;
    [SerializeField]
    private Animator _animator;

    private AnimatorEventTriggersController _animatorEventController;
    private Promise _multiplierAttackEffectPromise;
    private Promise _multiplierStealEffectPromise;

    protected void Start()
    {
        // The second argument of each entry is null, so only the exit callback is registered for
        // each state.
        var triggerData = new AnimatorEventTriggerData[]
            {
            new AnimatorEventTriggerData(PLAY_ATTACK_MULTIPLIER_EFFECT_BEHAVIOUR_STATE_NAME, null, OnMultiplierAttackEffectExit),
            new AnimatorEventTriggerData(PLAY_STEAL_MULTIPLIER_EFFECT_BEHAVIOUR_STATE_NAME, null, OnMultiplierStealEffectExit),
        };

        _animatorEventController = new AnimatorEventTriggersController(_animator, triggerData);
    }

    public IPromise PlayAttackMultiplierEffect(int multiplier)
    {
        // Each call stores a new promise, replacing any earlier one; only the promise held when
        // the state exits gets resolved.
        _multiplierAttackEffectPromise = new Promise();
        // For example, a multiplier of 3 shows "x3".
        _multiplierText.text = string.Format("x{0}", multiplier);
        _animator.SetTrigger(ATTACK_MULTIPLIER_EFFECT_TRIGGER_NAME);

        return _multiplierAttackEffectPromise;
    }

    public IPromise PlayStealMultiplierEffect(int multiplier)
    {
        _multiplierStealEffectPromise = new Promise();
        _multiplierText.text = string.Format("x{0}", multiplier);
        _animator.SetTrigger(STEAL_MULTIPLIER_EFFECT_TRIGGER_NAME);

        return _multiplierStealEffectPromise;
    }

    private void OnMultiplierAttackEffectExit()
    {
        // Skips exits that arrive when no effect was started or the promise is already settled, so
        // a repeated exit event resolves the promise only once.
        if (_multiplierAttackEffectPromise == null ||
            _multiplierAttackEffectPromise.CurState == PromiseState.Resolved ||
            _multiplierAttackEffectPromise.CurState == PromiseState.Rejected)
        {
            return;
        }

        // The label is cleared only on the exit of a pending effect, leaving it visible for the
        // whole animation.
        _multiplierText.text = string.Empty;
        _multiplierAttackEffectPromise.Resolve();
    }

    private void OnMultiplierStealEffectExit()
    {
        if (_multiplierStealEffectPromise == null ||
            _multiplierStealEffectPromise.CurState == PromiseState.Resolved ||
            _multiplierStealEffectPromise.CurState == PromiseState.Rejected)
        {
            return;
        }

        _multiplierText.text = string.Empty;
        _multiplierStealEffectPromise.Resolve();
    }

    protected void OnDestroy()
    {
        // Null when the object is destroyed before Start ran, so there is nothing to dispose.
        if (_animatorEventController != null)
        {
            _animatorEventController.Dispose();
        }
    }
}
