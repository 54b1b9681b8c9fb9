/*
 * Animates the pirate button through a list of shader settings (HSV colour plus bloom) and then
 * back to a base setting. For each step it holds the current colour, then blends towards the
 * step's target while emitting pulse particles. All timing is done by ConditionedWait, which calls
 * a callback every frame and stops early once the callback returns false. The coroutines share the
 * IsEffectInProgress flag: a running effect ends its waits and blends once the flag is cleared,
 * and starting or stopping clears it for one frame so that older coroutines end first.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class PirateButtonAutoSpinEffect : MonoBehaviour
    {
        public bool IsEffectInProgress { get; private set; }

        [SerializeField] private PirateButtonShaderSetting _baseShaderSetting;
        [SerializeField] private PirateButtonShaderSetting[] _animationShaderSteps;
        [SerializeField] private PirateButtonHSV _pirateButtonHsv;

        [SerializeField] private ParticleSystem _pulseParticleSystem;
        [SerializeField] private int _pulseCountPerColor = 2;
        [SerializeField] private float _pulseDelay = 0.65f;


        [SerializeField] private float _stayInColorDurationPercentage = 0.5f;
        [SerializeField] private float _colorSwitchDurationPercentage = 0.5f;
        [SerializeField] private float _defaultStopColorSwitchDuration = 0.15f;

        public Coroutine StartEffect()
        {
            // The step count is used as the duration, so each step lasts one second. With four
            // steps and the default 0.5 percentages, that is 0.5 s holding and 0.5 s blending per
            // step.
            var totalDuration = _animationShaderSteps.Length;
            return StartEffect(totalDuration);
        }

        public Coroutine StopEffect()
        {
            return StopEffect(_defaultStopColorSwitchDuration);
        }

        public Coroutine StartEffect(float effectDuration)
        {
            // Example: with a duration of 6 and 3 steps, each step gets 2 s, which is a 1 s hold
            // and a 1 s blend. The two percentages are not forced to sum to 1.
            var durationPerStep = effectDuration / _animationShaderSteps.Length;
            return StartCoroutine(StartEffectCoroutine(_stayInColorDurationPercentage * durationPerStep,
                _colorSwitchDurationPercentage * durationPerStep));
        }

        public Coroutine StopEffect(float switchBackDuration)
        {
            return StartCoroutine(StopEffectCoroutine(switchBackDuration));
        }

        private Coroutine PlayPulseEffect()
        {
            return StartCoroutine(PlayPulseEffectCoroutine());
        }

        IEnumerator PlayPulseEffectCoroutine()
        {
            // Clearing the flag only cuts the waits short and does not leave the loop. Emit runs
            // before each wait, so every one of the _pulseCountPerColor particles is still
            // emitted.
            bool ShouldCoroutineEnd(float elapsed)
            {
                return IsEffectInProgress;
            }

            for (var i = 0; i < _pulseCountPerColor; i++)
            {
                _pulseParticleSystem.Emit(1);
                yield return ConditionedWait(_pulseDelay, ShouldCoroutineEnd);
            }
        }

        private IEnumerator StartEffectCoroutine(float stayInColorDuration, float colorSwitchDuration)
        {
            // Keeping the flag false for one frame lets waits and non-forced blends from an
            // earlier run see it and end before this run sets it again.
            IsEffectInProgress = false;

            yield return null;

            IsEffectInProgress = true;

            bool ShouldCoroutineEnd(float elapsed)
            {
                return IsEffectInProgress;
            }

            for (var i = 0; i < _animationShaderSteps.Length; i++)
            {
                var targetShaderSetting = _animationShaderSteps[i];
                yield return ConditionedWait(stayInColorDuration, ShouldCoroutineEnd);
                // The blend is started before the check so it runs alongside the pulses. Pulses
                // play only if the effect was not stopped during the hold.
                var colorCoro = SwitchToShaderSetting(targetShaderSetting, colorSwitchDuration, false);
                if (IsEffectInProgress)
                {
                    PlayPulseEffect();
                }

                yield return colorCoro;
            }

            // Afterwards the button keeps the last step's colour until StopEffect blends it back.
            IsEffectInProgress = false;
        }

        private IEnumerator StopEffectCoroutine(float colorSwitchDuration)
        {
            // The flag is cleared a frame ahead so that running blends exit. The forced blend back
            // to base then runs even though the flag is false.
            IsEffectInProgress = false;
            yield return null;

            yield return SwitchToShaderSetting(_baseShaderSetting, colorSwitchDuration, true);
        }

        private Coroutine SwitchToShaderSetting(PirateButtonShaderSetting targetSetting, float duration, bool force)
        {
            return StartCoroutine(SwitchToShaderSettingCoroutine(targetSetting, duration, force));
        }

        private IEnumerator SwitchToShaderSettingCoroutine(PirateButtonShaderSetting targetSetting, float duration, bool force)
        {
            // The start is read once, when the blend begins, so the blend leaves from whatever the
            // button shows at that moment, including a half-finished colour.
            var startSetting = _pirateButtonHsv.GetShaderSetting();

            bool SwitchToHsv(float elapsed)
            {
                // elapsed can overshoot duration on the last frame. Mathf.Lerp clamps t to 0..1,
                // so for duration 0.5 and elapsed 0.52, t is 1.04, which lands exactly on the
                // target.
                var t = elapsed / duration;
                return SwitchToHsvCondition(startSetting, targetSetting, t, force);
            }

            yield return ConditionedWait(duration, SwitchToHsv);
        }

        /// <summary>
        /// Returning false ends the enclosing ConditionedWait. Only forced blends ignore a cleared
        /// flag.
        /// </summary>
        private bool SwitchToHsvCondition(PirateButtonShaderSetting source, PirateButtonShaderSetting target, float t,
            bool force)
        {
            if (!IsEffectInProgress && !force)
            {
                return false;
            }

            var lerped = PirateButtonShaderSetting.Lerp(source, target, t);
            _pirateButtonHsv.SetShaderSetting(lerped);
            return true;
        }

        private Coroutine ConditionedWait(float duration, Func<float, bool> evaluate = null)
        {
            return StartCoroutine(ConditionedWaitCoro(duration, evaluate));
        }

        /// <summary>
        /// The do-while calls evaluate at least once, even for a zero duration. The exit test runs
        /// after the yield, so evaluate gets a last call with elapsed at or past duration, for
        /// example 0.52 when the duration is 0.5. Time.time is scaled time, so a time scale of 0
        /// stalls the wait.
        /// </summary>
        private IEnumerator ConditionedWaitCoro(float duration, Func<float, bool> evaluate)
        {
            float elapsed = 0;
            float startTime = Time.time;

            do
            {
                elapsed = Time.time - startTime;

                if (evaluate != null && !evaluate(elapsed))
                {
                    yield break;
                }

                yield return null;
            } while (elapsed < duration);
        }
    }

    [Serializable]
    public struct PirateButtonShaderSetting
    {
        /// <summary>
        /// Hue is blended linearly without wrapping, so going from 0.9 to 0.1 passes through 0.5
        /// rather than crossing 0.
        /// </summary>
        public static PirateButtonShaderSetting Lerp(PirateButtonShaderSetting source,
            PirateButtonShaderSetting target, float t)
        {
            return new PirateButtonShaderSetting
            {
                hsvColor = HSVColor.Lerp(source.hsvColor, target.hsvColor, t),
                bloom = Mathf.Lerp(source.bloom, target.bloom, t),
            };
        }

        public HSVColor hsvColor;
        public float bloom;
    }

    [Serializable]
    public struct HSVColor
    {
        public float h;
        public float s;
        public float v;

        public HSVColor(float h, float s, float v)
        {
            this.h = h;
            this.s = s;
            this.v = v;
        }

        public Vector4 ToVector4()
        {
            // The fourth component is always 0.
            return new Vector4(h, s, v, 0);
        }

        public static HSVColor Lerp(HSVColor source, HSVColor target, float t)
        {
            var h = Mathf.Lerp(source.h, target.h, t);
            var s = Mathf.Lerp(source.s, target.s, t);
            var v = Mathf.Lerp(source.v, target.v, t);
            return new HSVColor(h, s, v);
        }
    }
}
