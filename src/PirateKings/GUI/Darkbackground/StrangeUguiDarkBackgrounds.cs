using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Darkbackground
{
    public class StrangeUguiDarkBackgrounds : MonoBehaviour
    {
        public enum BackgroundType
        {
            None,
            AutoSpinBackground,
            PopupBackground,
            Black,
            HalfBlack,
            Transparent,
            PromoPopupBackground
        }

        private const string FADE_IN_ANIM_NAME = "FadeIn";
        private const string FADE_OUT_ANIM_NAME = "FadeOut";

        [SerializeField]
        private GameObject _autoSpinVignette;

        [SerializeField]
        private GameObject _blackBackground;

        [SerializeField]
        private GameObject _halfBlackBackground;

        [SerializeField]
        private GameObject _popupBackground;

        [SerializeField]
        private GameObject _transparentBackground;

        [SerializeField]
        private GameObject _promoPopupBackground;

        private IDictionary<BackgroundType, GameObject> _backgrounds;

        private BackgroundType _currBackgroundType;

        public event System.Action<BackgroundType> BackgroundClicked;

        protected void Awake()
        {
            _backgrounds = new Dictionary<BackgroundType, GameObject>
            {
                {BackgroundType.AutoSpinBackground, _autoSpinVignette},
                {BackgroundType.PopupBackground, _popupBackground},
                {BackgroundType.Black, _blackBackground},
                {BackgroundType.HalfBlack, _halfBlackBackground},
                {BackgroundType.Transparent, _transparentBackground},
                {BackgroundType.PromoPopupBackground, _promoPopupBackground}
            };
        }

        public IEnumerator SetBackground(BackgroundType backgroundType, bool dontWaitForPreviousBackgroundHide, bool resetBackgroundOrder)
        {
            if (backgroundType == _currBackgroundType && !resetBackgroundOrder)
            {
                yield break;
            }

            BackgroundType previous = _currBackgroundType;
            _currBackgroundType = backgroundType;

            if (previous != backgroundType)
            {
                if (dontWaitForPreviousBackgroundHide)
                {
                    StartCoroutine(PlayBackgroundAnim(previous, FADE_OUT_ANIM_NAME, false));
                }
                else
                {
                    yield return StartCoroutine(PlayBackgroundAnim(previous, FADE_OUT_ANIM_NAME, false));
                }
            }

            yield return StartCoroutine(PlayBackgroundAnim(backgroundType, FADE_IN_ANIM_NAME, true));
        }

        private IEnumerator PlayBackgroundAnim(BackgroundType backgroundType, string animStateName, bool active)
        {
            if (backgroundType == BackgroundType.None || _currBackgroundType == backgroundType && !active)
            {
                yield break;
            }

            GameObject background = _backgrounds[backgroundType];
            background.SetActive(true);
            Animator backgroundAnimator = background.GetComponent<Animator>();

            if (backgroundType != BackgroundType.Transparent && backgroundAnimator != null)
            {
                backgroundAnimator.Play(animStateName);
                yield return null;
                yield return new WaitForSeconds(backgroundAnimator.GetCurrentAnimatorStateInfo(0).length - Time.deltaTime);
            }

            if (!active && _currBackgroundType != backgroundType)
            {
                background.SetActive(false);
            }
        }

        public void OnBackgroundClicked()
        {
            BackgroundClicked.SafeInvoke(_currBackgroundType);
        }
    }
}
