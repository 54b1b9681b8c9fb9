/*
 * Holds the references and visibility for a strip of game indicators. It exposes three icon
 * placeholder slots, the navigation-buttons area and the prefabs for the powerups, gifting and
 * friends-connector indicators as read-only properties, for other code to place the icons.
 * Visibility lives only in the animator's IsVisible bool, so IsVisible reads it back rather than
 * keeping a flag. Show and Hide also set the canvas group's interactable state. Awake caches the
 * Animator and RectTransform that the position and visibility members use. A click on the gifting
 * indicator is forwarded as Clicked.
 */
#region

using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;

#endregion

namespace PirateKings.Framework.Views.Indicators
{
    /// <summary>
    /// RequireComponent makes sure an Animator is present for the GetComponent call in Awake.
    /// </summary>
    [RequireComponent(typeof (Animator))]
    public class GameIndicatorsView : View
    {
        private const string IS_VISIBLE_ANIMATOR_PARAM_NAME = "IsVisible";

        [SerializeField]
        private RectTransform _navigationButtonsAreaPosition;

        [SerializeField]
        private RectTransform _firstIconPlaceholder;

        [SerializeField]
        private RectTransform _secondIconPlaceholder;

        [SerializeField]
        private RectTransform _thirdIconPlaceholder;

        [SerializeField]
        private GameObject _powerupsIndicatorPrefab;

        [SerializeField]
        private GameObject _giftingIndicatorPrefab;

        [SerializeField]
        private GameObject _friendsConnectorIndicatorPrefab;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        public event Action Clicked;

        private RectTransform _selfRectTransform;

        private Animator _animator;

        protected override void Awake()
        {
            base.Awake();
            _animator = GetComponent<Animator>();
            // The RectTransform is looked up on this object, so it must be a UI element for the
            // position members to work.
            _selfRectTransform = GetComponent<RectTransform>();
        }

        protected override void Start()
        {
            base.Start();
        }

        public void SetAnchoredPosition(Vector2 targetPosition)
        {
            _selfRectTransform.anchoredPosition = targetPosition;
        }

        /// <summary>
        /// Independent of visibility; the next Show or Hide overwrites this value.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            _canvasGroup.interactable = interactable;
        }

        /// <summary>
        /// Input is cut at once while the animator plays the hide, so the strip cannot be clicked
        /// while it fades out.
        /// </summary>
        public void Hide()
        {
            _animator.SetBool(IS_VISIBLE_ANIMATOR_PARAM_NAME, false);
            _canvasGroup.interactable = false;
        }

        public void Show()
        {
            _animator.SetBool(IS_VISIBLE_ANIMATOR_PARAM_NAME, true);
            _canvasGroup.interactable = true;
        }

        public void HandleGiftingIndicatorClicked()
        {
            Clicked.SafeInvoke();
        }

        #region Properties

        /// <summary>
        /// Reports the requested state, which can differ from what is on screen while a show or
        /// hide transition is playing.
        /// </summary>
        public bool IsVisible
        {
            get { return _animator.GetBool(IS_VISIBLE_ANIMATOR_PARAM_NAME); }
        }

        public Vector2 AnchoredPosition
        {
            get { return _selfRectTransform.anchoredPosition; }
        }

        public RectTransform ViewRectTransform
        {
            get { return _selfRectTransform; }
        }

        public RectTransform NavigationButtonsAreaPosition
        {
            get { return _navigationButtonsAreaPosition; }
        }

        public GameObject PowerupsIndicatorPrefab
        {
            get { return _powerupsIndicatorPrefab; }
        }

        public GameObject GiftingIndicatorPrefab
        {
            get { return _giftingIndicatorPrefab; }
        }

        public GameObject FriendsConnectorIndicatorPrefab
        {
            get { return _friendsConnectorIndicatorPrefab; }
        }

        public RectTransform FirstIconPlaceholder
        {
            get { return _firstIconPlaceholder; }
        }

        public RectTransform SecondPlaceholder
        {
            get { return _secondIconPlaceholder; }
        }

        public RectTransform ThirdPlaceholder
        {
            get { return _thirdIconPlaceholder; }
        }

        #endregion
    }
}
