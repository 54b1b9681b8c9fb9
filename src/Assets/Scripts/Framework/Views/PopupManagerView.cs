/*
 * Unity view holding the shared pieces of the popup layer: two dark-background sets (normal and
 * fx), a loader object, an animated text message, and lookup of popup prefab data from a sibling
 * PopupPrefabsHolder. Awake caches the holder and hooks the click events of both background sets
 * and the fade-end callbacks from the text animator's state behaviours. It re-raises them as this
 * view's own events, and OnDestroy removes those handlers. Background changes run as coroutines
 * started on this object.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// Makes Unity add a PopupPrefabsHolder with this view, so the GetComponent call in Awake finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(PopupPrefabsHolder))]
    public class PopupManagerView : View
    {
        /// <summary>
        /// Raised for clicks on either background set; subscribers get only the background type,
        /// not which set was clicked.
        /// </summary>
        public event Action<StrangeUguiDarkBackgrounds.BackgroundType> BackgroundClicked;
        public event Action TextMessageFadedIn;
        public event Action TextMessageFadedOut;

        [SerializeField] 
        private StrangeUguiDarkBackgrounds _backgrounds;

        [SerializeField] 
        private StrangeUguiDarkBackgrounds _fxBackgrounds;

        [SerializeField]
        private GameObject _loader;

        [SerializeField]
        private Animator _textMessageAnimator;

        [SerializeField]
        private Text _textMessageText;

        /// <summary>
        /// These must match trigger parameters on the text message animator's controller.
        /// </summary>
        private const string SHOW_TEXT_MESSAGE_TRIGGER_NAME = "show_text_message";
        private const string HIDE_TEXT_MESSAGE_TRIGGER_NAME = "hide_text_message";

        private PopupPrefabsHolder _prefabsHolder;
        
        protected override void Awake()
        {
            base.Awake();
            _prefabsHolder = GetComponent<PopupPrefabsHolder>();
            SubscribeToBackgroundClicked();
            SubscribeToFxBackgroundClicked();
            SubscribeToTextMessageEvents();
        }

        private void SubscribeToBackgroundClicked()
        {
            // Removing first means the handler is attached once even if this runs again.
            _backgrounds.BackgroundClicked -= OnBackgroundClicked;
            _backgrounds.BackgroundClicked += OnBackgroundClicked;
        }

        private void SubscribeToFxBackgroundClicked()
        {
            _fxBackgrounds.BackgroundClicked -= OnBackgroundClicked;
            _fxBackgrounds.BackgroundClicked += OnBackgroundClicked;
        }

        private void SubscribeToTextMessageEvents()
        {
            // The fade-end StateMachineBehaviours live on the animator's controller. Their
            // callbacks drive TextMessageFadedIn and TextMessageFadedOut.
            TextMessageFadeInEnd textMessageFadeinEndBehaviour =
                _textMessageAnimator.GetBehaviour<TextMessageFadeInEnd>();

            textMessageFadeinEndBehaviour.FadeInEnded -= OnTextMessageFadeInEnded;
            textMessageFadeinEndBehaviour.FadeInEnded += OnTextMessageFadeInEnded;

            TextMessageFadeOutEnd textMessageFadeoutEndBehaviour =
                _textMessageAnimator.GetBehaviour<TextMessageFadeOutEnd>();

            textMessageFadeoutEndBehaviour.FadeOutEnded -= OnTextMessageFadeOutEnded;
            textMessageFadeoutEndBehaviour.FadeOutEnded += OnTextMessageFadeOutEnded;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnsubscribeFromBackgroundClicked();
            UnsubscribeFromFxBackgroundClicked();
            UnsubscribeFromTextMessageEvents();
        }

        private void UnsubscribeFromBackgroundClicked()
        {
            _backgrounds.BackgroundClicked -= OnBackgroundClicked;
        }

        private void UnsubscribeFromFxBackgroundClicked()
        {
            _fxBackgrounds.BackgroundClicked -= OnBackgroundClicked;
        }

        private void UnsubscribeFromTextMessageEvents()
        {
            // During teardown the animator may already be destroyed; Unity's overloaded equality
            // treats a destroyed object as null, so cleanup is skipped instead of touching it.
            if (_textMessageAnimator == null || _textMessageAnimator.gameObject == null)
            {
                return;
            }

            TextMessageFadeInEnd textMessageFadeinEndBehaviour =
                _textMessageAnimator.GetBehaviour<TextMessageFadeInEnd>();

            if (textMessageFadeinEndBehaviour != null)
            {
                textMessageFadeinEndBehaviour.FadeInEnded -= OnTextMessageFadeInEnded;
            }

            TextMessageFadeOutEnd textMessageFadeoutEndBehaviour =
                _textMessageAnimator.GetBehaviour<TextMessageFadeOutEnd>();

            if (textMessageFadeoutEndBehaviour != null)
            {
                textMessageFadeoutEndBehaviour.FadeOutEnded -= OnTextMessageFadeOutEnded;
            }
        }

        public void ShowLoader()
        {
            // A plain toggle with no counting, so one HideLoader undoes any number of ShowLoader
            // calls.
            _loader.SetActive(true);
        }

        public void HideLoader()
        {
            _loader.SetActive(false);
        }

        public void ShowTextMessage(string textMessage)
        {
            // Text is set before triggering so the fade-in shows the new message;
            // TextMessageFadedIn follows when the fade-in behaviour reports its end.
            _textMessageText.text = textMessage;
            _textMessageAnimator.SetTrigger(SHOW_TEXT_MESSAGE_TRIGGER_NAME);
        }

        public void HideTextMessage()
        {
            _textMessageAnimator.SetTrigger(HIDE_TEXT_MESSAGE_TRIGGER_NAME);
        }

        /// <summary>
        /// The flag picks which set changes; the other two flags pass through unchanged. The
        /// coroutine runs on this MonoBehaviour, so it stops if this object is deactivated or
        /// destroyed.
        /// </summary>
        public void DisplayBackground(StrangeUguiDarkBackgrounds.BackgroundType backgroundType,
            bool dontWaitForPreviousBackgroundHide, bool isFxBackground, bool resetBackgroundOrder = false)
        {
            if (isFxBackground)
            {
                StartCoroutine(
                    _fxBackgrounds.SetBackground(backgroundType, dontWaitForPreviousBackgroundHide,
                        resetBackgroundOrder));
            }
            else
            {
                StartCoroutine(
                    _backgrounds.SetBackground(backgroundType, dontWaitForPreviousBackgroundHide, resetBackgroundOrder));
            }
        }

        /// <summary>
        /// Clears both sets to None at once as two parallel coroutines, each waiting for its
        /// previous background to hide and keeping its order.
        /// </summary>
        public void HideBackground()
        {
            StartCoroutine(
                _fxBackgrounds.SetBackground(StrangeUguiDarkBackgrounds.BackgroundType.None, false, false));
            StartCoroutine(
                _backgrounds.SetBackground(StrangeUguiDarkBackgrounds.BackgroundType.None, false, false));
        }
        
        /// <summary>
        /// Uses the holder cached in Awake, so it needs Awake to have run.
        /// </summary>
        public PopupNameTypeToPrefab GetPopupIntantiateData(PopupNamesType popupName)
        {
            return _prefabsHolder.GetPopupIntantiateData(popupName);
        }

        private void OnBackgroundClicked(StrangeUguiDarkBackgrounds.BackgroundType backgroundType)
        {
            // Both background sets route here.
            BackgroundClicked.SafeInvoke(backgroundType);
        }
        
        private void OnTextMessageFadeInEnded()
        {
            TextMessageFadedIn.SafeInvoke();
        }
        
        private void OnTextMessageFadeOutEnded()
        {
            TextMessageFadedOut.SafeInvoke();
        }

        #region Properties

        /// <summary>
        /// Derived from the text colour's alpha rather than a stored flag. An alpha of 0.01 counts
        /// as visible; only exactly 0 counts as hidden.
        /// </summary>
        public bool IsTextMessageVisible 
        { 
            get
            {
                return _textMessageText.color.a > 0;
            }
        }
        #endregion
    }
}
