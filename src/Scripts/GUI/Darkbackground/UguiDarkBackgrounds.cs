/*
 * A singleton that holds one dark background overlay type as current and switches it with the
 * SetBackground coroutine. Each type except None maps to the Animator on a serialized object. A
 * switch hides the current type, then shows the new one, and records the new type only after both
 * steps finish. A request made during a switch is dropped, not queued. Transparent is toggled on
 * and off directly, while every other type plays a FadeIn or FadeOut state and waits for its
 * length. Start builds the map, so it has to run before the first SetBackground.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Darkbackground
{
    public class UguiDarkBackgrounds : JellySingleton<UguiDarkBackgrounds, UguiDarkBackgrounds>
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

        /// <summary>
        /// None has no entry, so looking it up would throw; HideBackground returns early for None,
        /// and SetBackground never shows None.
        /// </summary>
        private IDictionary<BackgroundType, Animator> _backgrounds;

        /// <summary>
        /// This defaults to None, the first enum member, so the first switch only shows a
        /// background.
        /// </summary>
        private BackgroundType _currBackgroundType;

        private bool _isInTransition;

        public event System.Action OnBackgroundClickedEvent;
        public event System.Action<BackgroundType> BackgroundClicked;

        protected void Start()
        {
            _backgrounds = new Dictionary<BackgroundType, Animator>
            {
                {BackgroundType.AutoSpinBackground, _autoSpinVignette.GetComponent<Animator>()},
                {BackgroundType.PopupBackground, _popupBackground.GetComponent<Animator>()},
                {BackgroundType.Black, _blackBackground.GetComponent<Animator>()},
                {BackgroundType.HalfBlack, _halfBlackBackground.GetComponent<Animator>()},
                {BackgroundType.Transparent, _transparentBackground.GetComponent<Animator>()},
                {BackgroundType.PromoPopupBackground, _promoPopupBackground.GetComponent<Animator>()}
            };
        }

        public IEnumerator SetBackground(BackgroundType backgroundType, bool isWaitForHide = false)
        {
            // While this flag is set, a call finishes at once and changes nothing.
            if (_isInTransition == false)
            {
                if (backgroundType != _currBackgroundType)
                {
                    _isInTransition = true;

                    if (backgroundType == BackgroundType.None)
                    {
                        // This stops coroutines running on this component, such as a hide that was
                        // started without waiting, before the current background fades out.
                        StopAllCoroutines();
                        yield return StartCoroutine(HideBackground(_currBackgroundType));
                    }
                    else
                    {
                        if (isWaitForHide == true)
                        {
                            // With isWaitForHide set, the hide runs unawaited and the new
                            // background fades in at the same time.
                            StartCoroutine(HideBackground(_currBackgroundType));
                        }
                        else
                        {
                            yield return StartCoroutine(HideBackground(_currBackgroundType));
                        }
                        yield return StartCoroutine(ShowBackground(backgroundType));
                    }

                    _currBackgroundType = backgroundType;
                    _isInTransition = false;
                }
            }
        }

        private IEnumerator HideBackground(BackgroundType type)
        {
            if (type == BackgroundType.None)
            {
                yield break;
            }
            
            if(type == BackgroundType.Transparent)
            {
                Animator transparentAnimator = _backgrounds[type];
                transparentAnimator.gameObject.SetActive(false);
            }
            else
            {
                
                // The faded-out object is not deactivated here; only the played state changes.
                yield return StartCoroutine(PlayBackgroundAnim(type, FADE_OUT_ANIM_NAME));
            }
        }

        private IEnumerator ShowBackground(BackgroundType bgType)
        {
            if (bgType == BackgroundType.Transparent)
            {
                Animator transparentAnimator = _backgrounds[bgType];
                transparentAnimator.gameObject.SetActive(true);
                yield break;
            }
            yield return StartCoroutine(PlayBackgroundAnim(bgType, FADE_IN_ANIM_NAME));
        }

        private IEnumerator PlayBackgroundAnim(BackgroundType backgroundType, string animStateName, System.Action fadeInEndcallback = null)
        {
            Animator backgroundAnimator = _backgrounds[backgroundType];
            backgroundAnimator.gameObject.SetActive(true);
            backgroundAnimator.Play(animStateName);

            //The background animator requires one frame extra than usual so its animation will run correctly
            yield return null;

            AnimatorStateInfo animationState = backgroundAnimator.GetCurrentAnimatorStateInfo(0);
            // One frame has already passed, so one frame's deltaTime is subtracted; a 0.5 s clip
            // at 60 fps waits about 0.483 s.
            float animationTime = animationState.length - Time.deltaTime;
            yield return new WaitForSeconds(animationTime);

            // None of the shown callers pass this callback.
            fadeInEndcallback.SafeInvoke();
        }

        public override void Init()
        {
        }

        public void OnBackgroundClicked()
        {
            OnBackgroundClickedEvent.SafeInvoke();
            // During a switch, the type passed here is still the previous one, because
            // _currBackgroundType changes only at the end.
            BackgroundClicked.SafeInvoke(_currBackgroundType);
        }
    }
}
