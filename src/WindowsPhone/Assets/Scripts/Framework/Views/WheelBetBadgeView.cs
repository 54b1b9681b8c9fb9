/*
 * Shows the bet multiplier badge. SetLabelText writes "x" plus the value into one of two labels,
 * chosen by digit count. SetActive toggles the visuals and IsVisible together, while animator
 * triggers and particles handle the show and hide effects. Callers can also set IsVisible
 * directly, so it can differ from the visuals' active state, for example while a hide animation is
 * playing.
 */
using TMPro;

using UnityEngine;

using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Views
{
    public class WheelBetBadgeView : View
    {
        private const string PLAY_HIDE_BADGE_CLIP_TRIGGER = "Hide_Badge";
        private const string PLAY_SHOW_BADGE_CLIP_TRIGGER = "Show_Badge";

        [SerializeField]
        private TextMeshProUGUI _singleDigitLabel;

        [SerializeField]
        private TextMeshProUGUI _multipleDigitLabel;

        [SerializeField]
        private SpriteRenderer _badgeVisuals;

        [SerializeField]
        private ParticleSystem _badgeParticleEffects;

        [SerializeField]
        private Animator _badgeAnimator;

        public bool IsVisible { get; set; }

        public void SetLabelText(int multiplier)
        {
            string multiplierText = string.Format("x{0}", multiplier);

            // Integer division picks the label: 9 / 10 is 0, so x9 goes to the single-digit label,
            // while 12 / 10 is 1, so x12 uses the multi-digit one. Zero and negative values also
            // land on the single-digit label.
            if (multiplier / 10 < 1)
            {
                _singleDigitLabel.text = multiplierText;
                _singleDigitLabel.gameObject.SetActive(true);
                _multipleDigitLabel.gameObject.SetActive(false);
            }
            else
            {
                _multipleDigitLabel.text = multiplierText;
                _multipleDigitLabel.gameObject.SetActive(true);
                _singleDigitLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Keeps IsVisible in step with the visuals' active state.
        /// </summary>
        public void SetActive(bool active)
        {
            _badgeVisuals.gameObject.SetActive(active);
            IsVisible = active;
        }

        public void PlayEffects()
        {
            _badgeParticleEffects.Play();
        }

        public void PlayAnimation(bool inReverse)
        {
            _badgeAnimator.SetTrigger(inReverse ? PLAY_HIDE_BADGE_CLIP_TRIGGER : PLAY_SHOW_BADGE_CLIP_TRIGGER);
        }
    }
}
