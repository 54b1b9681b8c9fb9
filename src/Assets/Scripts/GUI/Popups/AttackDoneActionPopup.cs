/*
 * Shows the result of a finished attack. It sets the message and damage texts, then animates the
 * won-prize figure through three chained value tweens that overshoot, undershoot and settle on the
 * exact amount. A short scale bump up and back follows. The tweens run one after another through
 * promise chaining, and each writes into the same prize text.
 */
using System;
using PirateKings.Assets.Scripts.Framework.Helpers;
using RSG;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Popups
{
    public class AttackDoneActionPopup : ButtonActionPopup
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI _whatWasDamagedMessageText;

        [SerializeField]
        private TMPro.TextMeshProUGUI _wonPrizeTextText;

        [SerializeField]
        [Range(0.2f, 2f)]
        private float _run1Time = 1.2f;

        [SerializeField]
        [Range(0.2f, 2f)]
        private float _run2Time = 0.8f;

        [SerializeField]
        [Range(0.2f, 2f)]
        private float _run3Time = 1f;

        [SerializeField]
        [Range(1f, 1.5f)]
        private float _scaleFactor = 1.2f;

        [SerializeField]
        [Range(0.1f, 0.9f)]
        private float _firstStartMultiplier = 0.6f;

        [SerializeField]
        [Range(1f, 2f)]
        private float _firstToMultiplier = 1.2f;

        [SerializeField]
        [Range(0.1f, 0.9f)]
        private float _secondToMultiplier = 0.8f;

        [SerializeField]
        [Range(0.01f, 0.3f)]
        private float _scaleBumpTime = 0.2f;

        /// <summary>
        /// With wonAmount 1000 and the default multipliers, the counter runs 600→1200, then
        /// 1200→800, then 800→1000, over 1.2, 0.8 and 1 seconds. Each stage starts where the
        /// previous one ended, so the number never jumps.
        /// </summary>
        public void SetAttackData(string messageText, string damageText,  int wonAmount)
        {
            _messageText.text = messageText;
            _whatWasDamagedMessageText.text = damageText;

            var firstStart = wonAmount * _firstStartMultiplier;
            var firstTo = wonAmount * _firstToMultiplier;
            var secondFrom = firstTo;
            var secondTo = wonAmount * _secondToMultiplier;
            var thirdFrom = secondTo;
            var thirdTo = wonAmount;

            ValueTweenHelper.Tween(firstStart, firstTo, _run1Time, RunTextProgress)
                .Then(() => ValueTweenHelper.Tween(secondFrom, secondTo, _run2Time, RunTextProgress))
                .Then(() => ValueTweenHelper.Tween(thirdFrom, thirdTo, _run3Time, RunTextProgress))
                .Then(() => ValueTweenHelper.Tween(1f, _scaleFactor, _scaleBumpTime, ScaleText))
                .Then(() => ValueTweenHelper.Tween(_scaleFactor, 1f, _scaleBumpTime, ScaleText))
                .Done();
        }

        /// <summary>
        /// Z stays 1, so only the text's width and height pulse.
        /// </summary>
        private void ScaleText(float scale)
        {
            _wonPrizeTextText.transform.localScale = new UnityEngine.Vector3(scale, scale, 1);
        }

        private void RunTextProgress(float progress)
        {
            // Truncates the tweened float, so intermediate values show as whole dollars.
            _wonPrizeTextText.text = $"${(int) progress}";
        }

    }
}
