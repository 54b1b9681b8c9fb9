/*
 * Shows a popup for choosing a friend to send a shield to, with a searchable friend list.
 * InitializeFriendsList stores and sorts the full list and passes it to the list widget. Typed
 * search text goes through a throttled UniRx subject. When typing pauses, the list is either
 * filtered by the text or restored in full, and it is re-sorted with the same comparer before
 * display. The send button's look and clickability are switched together by swapping between
 * materials captured in Awake. After a send, SwitchToShieldSentView hides the chooser and fades in
 * a confirmation canvas, while SwitchToAddMatiesView replaces both canvases with an instantiated
 * message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using PirateKings.GUI.SendShield;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class SendShieldToFriendView : BasePopupView
    {
        
        public event Action SendButtonClicked;
        public event Action InviteFriendsButtonClicked;

        private const float THROTTLE_MIN = 0.1f;
        private const float THROTTLE_MAX = 2f;
        private const float THROTTLE_DEFAULT = 0.5f;
        private const float SHIELD_SENT_CANVAS_ALPHA_CHANGE_RATE = 0.01f;

        [SerializeField] private SendShieldFriendsList _friendsList;
        [SerializeField] private Material _disableSendButtonTextMaterial;
        [SerializeField] private Material _disableSendButtonMaterial;
        [SerializeField] private UnityEngine.UI.Button _sendButton;
        [SerializeField] private TextMeshProUGUI _sendButtonText;
        [SerializeField] private CanvasGroup _chooseFriendCanvasGroup;
        [SerializeField] private CanvasGroup _shieldSentCanvasGroup;
        
        [SerializeField] private Transform _facebookMessagesParent;
        [SerializeField] private GameObject _noFriendsMessage;
        
        /// <summary>
        /// The Inspector range keeps the search delay between 0.1 and 2 seconds. It is read once in
        /// Awake, so changing it afterwards does not change the throttle.
        /// </summary>
        [Range(THROTTLE_MIN, THROTTLE_MAX)]
        [SerializeField] private float _throttelingTime = THROTTLE_DEFAULT;
        [Range(0.5f, 3f)]
        [SerializeField] private float  _closeAfterSendDelay = 2f;

        private List<ShieldGiftFriend> _friends;
        /// <summary>
        /// These hold the send button's enabled-look materials, captured in Awake before any
        /// disabled material is applied, so SetSendButtonInteractable can restore them.
        /// </summary>
        private Material _sendButtonSourceMaterial;
        private Material _sendButtonTextSourceMaterial;
        private readonly ShieldGiftFriend.ShieldGiftFriendComparer _giftShieldFriendComparer = new ShieldGiftFriend.ShieldGiftFriendComparer();

        /// <summary>
        /// Receives every keystroke's text. Throttle passes a value on only after input has been
        /// quiet for the throttle time, so typing "ann" quickly produces one filter pass for "ann"
        /// rather than three.
        /// </summary>
        private Subject<string> _searchFieldTexChangedSubject;

        public float CloseAfterSendDelay => _closeAfterSendDelay;
        /// <summary>
        /// Holds the last filter text that was actually applied, not the text currently being
        /// typed.
        /// </summary>
        public string AppliedFilter { get; private set; }

        private RectTransform _instantiatedFacebookMessage;
        
        public SendShieldFriendsList FriendsList { get { return _friendsList; } }
        
        protected override void Awake()
        {
            base.Awake();
            
            _searchFieldTexChangedSubject = new Subject<string>();
            _sendButtonSourceMaterial = _sendButton.image.material;
            _sendButtonTextSourceMaterial = _sendButtonText.fontMaterial;
            // The throttle is built from _throttelingTime as it stands during Awake.
            _searchFieldTexChangedSubject.Throttle(TimeSpan.FromSeconds(_throttelingTime)).
                Subscribe(OnSearchTextThrottleEnd);
        }

        public void SwitchToShieldSentView()
        {
            _chooseFriendCanvasGroup.interactable = false;
            _chooseFriendCanvasGroup.gameObject.SetActive(false);
            StartCoroutine(AnimateShieldSentCanvas());
        }

        public void SwitchToAddMatiesView()
        {
            _instantiatedFacebookMessage = TurnOnFacebookMessage(_noFriendsMessage);
        }

        private RectTransform TurnOnFacebookMessage(GameObject message)
        {
            var instantiatedMessage = Instantiate(message);
            var instantiatedMessageRTr = instantiatedMessage.GetComponent<RectTransform>();
            instantiatedMessageRTr.SetParent(_facebookMessagesParent, false);
            _chooseFriendCanvasGroup.interactable = false;
            _chooseFriendCanvasGroup.gameObject.SetActive(false);
            _shieldSentCanvasGroup.interactable = false;
            _shieldSentCanvasGroup.gameObject.SetActive(false);
            return instantiatedMessageRTr;
        }

        /// <summary>
        /// Raises alpha by 0.01 per frame until it reaches 1. Starting from 0, this takes about 100
        /// frames, so the fade length depends on the frame rate.
        /// </summary>
        private IEnumerator AnimateShieldSentCanvas()
        {
            while (_shieldSentCanvasGroup.alpha < 1)
            {
                _shieldSentCanvasGroup.alpha += SHIELD_SENT_CANVAS_ALPHA_CHANGE_RATE;
                yield return null;
            }
        }

        /// <summary>
        /// Swaps the button and text materials together with interactable, so a disabled button
        /// also looks disabled. Passing true restores the materials captured in Awake.
        /// </summary>
        public void SetSendButtonInteractable(bool interractable)
        {
            var buttonMaterial = interractable ? _sendButtonSourceMaterial : _disableSendButtonMaterial;
            var buttonTextMaterial = interractable ? _sendButtonTextSourceMaterial : _disableSendButtonTextMaterial;
            _sendButton.image.material = buttonMaterial;
            _sendButtonText.fontMaterial = buttonTextMaterial;
            _sendButton.interactable = interractable;
        }

        public void OnSendShieldButtonClicked()
        {
            SendButtonClicked.SafeInvoke();
        }

        /// <summary>
        /// Sorts the caller's list in place and keeps a reference to it. Later filters and resets
        /// read from this same list.
        /// </summary>
        public void InitializeFriendsList(List<ShieldGiftFriend> friends)
        {
            _friends = friends;
            _friends.Sort(_giftShieldFriendComparer);
            _friendsList.Init(friends);
        }

        public void OnSearchFriendsTextChange(string textForFilter)
        {
            _searchFieldTexChangedSubject.OnNext(textForFilter);
        }

        /// <summary>
        /// An empty or null search text restores the full stored list, and any other text shows
        /// only the friends whose IncludedInFilter accepts it.
        /// </summary>
        private void OnSearchTextThrottleEnd(string textForFilter)
        {
            AppliedFilter = textForFilter;
            var isTextFilerNotEmpty = !String.IsNullOrEmpty(textForFilter);
            if (isTextFilerNotEmpty)
            {
                FilterList(textForFilter);
            }
            else
            {
                SortAndSetFriendsList(_friends);
            }
        }

        /// <summary>
        /// Builds a new list, so the stored full list keeps all friends for the next search.
        /// </summary>
        private void FilterList(string filterText)
        {
            var filteredList = new List<ShieldGiftFriend>();
            foreach (var friend in _friends)
            {
                var isFriendIncluded = friend.IncludedInFilter(filterText);
                if (isFriendIncluded)
                {
                    filteredList.Add(friend);
                }
            }
            SortAndSetFriendsList(filteredList);
        }

        private void SortAndSetFriendsList(List<ShieldGiftFriend> friends)
        {
            friends.Sort(_giftShieldFriendComparer);
            _friendsList.Init(friends);
        }

        public void OnClosePopupButtonClicked()
        {
            ReportCloseClicked();
        }
    }
}
