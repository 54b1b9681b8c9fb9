/*
 * Drives the send-gifts screen: the player picks one of several gift boxes, then picks friends to
 * receive it, then sends. The State property mirrors the current step into an animator bool, while
 * triggers play the transitions. SetFriends counts friends not yet sent to as selectable and
 * subscribes to each friend's selection changes. The selection handler keeps a running selected
 * count that drives the counter text, the send button and the select-all/none pair. Sending
 * gathers the selected friends' SecretKey values, marks them as sent, raises SendGiftsClicked and
 * plays an input-locked confirmation, halfway through which the list is re-sorted and reset.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Input;
using PirateKings.Managers.Gifting;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

#endregion

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    public class SendGiftsView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";
        private const string FRIENDS_SELECTION_STATE_NAME = "FriendsSelection";
        private const string GIFT_SELECTION_STATE_NAME = "GiftSelection";
        private const string GIFT_SENT_ANIMATOR_STATE_NAME = "GiftsSent";
        private const string GIFT_BOX_INFO_ANIMATOR_PARAM_NAME = "IsInfoOpen";
        private const string IS_FRIENDS_SELECTION_OPEN_ANIMATOR_PARAM_NAME = "IsFriendsSelectionOpen";
        /// <summary>
        /// The gifts-sent clip length is read from animator layer 1, not the base layer.
        /// </summary>
        private const int GIFTS_SENT_ANIMATOR_LAYER_INDEX = 1;

        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// The gift-box arrays below are parallel and indexed by gift index, so each needs an entry
        /// for every box used.
        /// </summary>
        [SerializeField]
        private Image[] _giftBoxImages;

        [SerializeField]
        private TextMeshProUGUI[] _giftBoxTitles;

        [SerializeField]
        private TextMeshProUGUI[] _giftBoxDescriptions;

        [SerializeField]
        private Animator[] _giftBoxAnimators;

        [SerializeField]
        private GameObject[] _loadingIcons;

        [SerializeField]
        private GiftFriendsList _friendsListView;

        [SerializeField]
        private UnityEngine.UI.Button _selectAllButton;

        [SerializeField]
        private UnityEngine.UI.Button _selectNoneButton;

        [SerializeField]
        private InputField _filterInputField;

        [SerializeField]
        private Image _selectedGiftImage;

        [SerializeField]
        private TextMeshProUGUI _selectedFriendsCountText;

        [SerializeField]
        private GameObject _selectFriendsContent;

        [SerializeField]
        private Transform _selectFriendsTransform;

        [SerializeField]
        private GameObject _addMatiesPrefab;
        
        [SerializeField]
        private TextMeshProUGUI _sendButtonText;
        
        [SerializeField]
        private Material _sendButtonTextDisabledMaterial;
        
        [SerializeField]
        private Material _sendButtonTextEnabledMaterial;

        [SerializeField]
        private UnityEngine.UI.Button _sendButton;

        private GameObject _addMaties;
        /// <summary>
        /// Friends not yet sent to: raised in SetFriends and lowered once per friend sent in
        /// OnSendGiftsButtonClick.
        /// </summary>
        private int _selectableFriendsCount;
        /// <summary>
        /// Changed only through friends' SelectionChanged callbacks, never recounted from the list.
        /// </summary>
        private int _selectedFriendsCount;
        private List<GiftFriend> _friends;
        private GiftFriend.Comparer _friendsComparer;

        /// <summary>
        /// True while the search field holds text; select all and select none are disabled then,
        /// because they act on every friend, not just the filtered subset.
        /// </summary>
        private bool _hasFilter;
        private InputLockObject _inputLock;

        private int _selectedGiftIndex;

        public event Action<int> GiftSelected;

        public event Action<List<string>> SendGiftsClicked;

        public event Action<bool> GiftsSentMessageEnded;

        [Inject]
        public AudioManager AudioManager { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        private SendGiftsViewState _state;

        /// <summary>
        /// Every assignment also pushes the friend-selection bool into the animator, so the
        /// animator's open state follows State.
        /// </summary>
        public SendGiftsViewState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                _animator.SetBool(IS_FRIENDS_SELECTION_OPEN_ANIMATOR_PARAM_NAME, State == SendGiftsViewState.FriendSelection);
            }
        }

        protected override void Start()
        {
            base.Start();
            // At Start the count is usually still zero, which gives the disabled look until a
            // friend is selected.
            _sendButtonText.fontMaterial = _selectedFriendsCount > 0 ? _sendButtonTextEnabledMaterial : _sendButtonTextDisabledMaterial;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Animator parameters can be lost while the object is disabled, so the bool is
            // re-applied from State. Reopening on the friend step raises GiftSelected again with
            // the stored gift index.
            _animator.SetBool(IS_FRIENDS_SELECTION_OPEN_ANIMATOR_PARAM_NAME, State == SendGiftsViewState.FriendSelection);
            ClearInfoBoxes();

            if (State == SendGiftsViewState.FriendSelection)
            {
                GiftSelected.SafeInvoke(_selectedGiftIndex);
            }
        }

        public void SetFriends(IList<GiftFriend> friends)
        {
            _friendsComparer = new GiftFriend.Comparer();

            // ToList makes a separate list, so the sorting done here does not reorder the caller's
            // list.
            _friends = friends.ToList();

            foreach (var friend in _friends)
            {
                if (!friend.IsAlreadySentTo)
                {
                    _selectableFriendsCount++;
                }

                friend.SelectionChanged += OnFriendSelectedStateChange;
            }

            SortAndSetFriendsList(_friends);

            AnalyticsManager.GiftSendScreenState = GiftSendScreenState.Friends;
            // This counts every friend, including those already sent to.
            AnalyticsManager.NumberOfFriends = friends.Count;
        }

        private void SortAndSetFriendsList(List<GiftFriend> friends)
        {
            friends.Sort(_friendsComparer);
            _friendsListView.Init(friends);
        }

        /// <summary>
        /// Copies the chosen box's sprite into the header image. State is set before the trigger so
        /// the bool and the trigger reach the animator together.
        /// </summary>
        public void GoToSelectFriendsView(int giftIndex)
        {
            _selectedGiftIndex = giftIndex;
            _selectedGiftImage.sprite = _giftBoxImages[giftIndex].sprite;
            ClearInfoBoxes();

            AudioManager.PlayFX(AudioManager.SoundFXType.ScrollOpen);

            State = SendGiftsViewState.FriendSelection;
            _animator.SetTrigger(FRIENDS_SELECTION_STATE_NAME);
            GiftSelected.SafeInvoke(giftIndex);
        }

        public void GoToSelectGiftView()
        {
            AudioManager.PlayFX(AudioManager.SoundFXType.ScrollClose);

            State = SendGiftsViewState.GiftSelection;
            _animator.SetTrigger(GIFT_SELECTION_STATE_NAME);
        }

        public void Close()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            ClearInfoBoxes();
        }

        public void SetGiftBoxes(List<GiftBoxData> giftBoxes)
        {
            // Loops over the incoming data, so the title and description arrays must be at least
            // as long as giftBoxes.
            for (var i = 0; i < giftBoxes.Count; i++)
            {
                _giftBoxTitles[i].text = giftBoxes[i].Title;
                _giftBoxDescriptions[i].text = giftBoxes[i].Description;
            }
        }

        /// <summary>
        /// A null image keeps the box's current sprite but still reveals it and hides its loading
        /// icon, ending the loading state either way.
        /// </summary>
        public void SetGiftImage(int giftIndex, Sprite image = null)
        {
            if (image != null)
            {
                _giftBoxImages[giftIndex].sprite = image;
            }

            _giftBoxImages[giftIndex].gameObject.SetActive(true);
            _loadingIcons[giftIndex].SetActive(false);
        }

        public void OnGiftBoxInfoClick(int giftIndex)
        {
            // Toggles from the animator's own bool, so no separate open flag is kept per box.
            var isInfoOpen = _giftBoxAnimators[giftIndex].GetBool(GIFT_BOX_INFO_ANIMATOR_PARAM_NAME);
            AudioManager.PlayFX(AudioManager.SoundFXType.UIClick);
            _giftBoxAnimators[giftIndex].SetBool(GIFT_BOX_INFO_ANIMATOR_PARAM_NAME, !isInfoOpen);
        }

        private void ClearInfoBoxes()
        {
            foreach (var animator in _giftBoxAnimators)
            {
                animator.SetBool(GIFT_BOX_INFO_ANIMATOR_PARAM_NAME, false);
            }
        }

        /// <summary>
        /// Example: with 3 selectable and 2 selected, selecting the third makes the count 3, which
        /// swaps select all for select none and keeps send enabled. "N0" formats without decimals,
        /// using the current culture's group separators.
        /// </summary>
        private void OnFriendSelectedStateChange(GiftFriend friend)
        {
            if (friend.IsSelected)
            {
                _selectedFriendsCount++;
            }
            else
            {
                _selectedFriendsCount--;
            }

            UpdateSelectAllButton();

            _selectedFriendsCountText.text = _selectedFriendsCount.ToString("N0");
            _sendButton.interactable = _selectedFriendsCount > 0;
            _sendButtonText.fontMaterial = _selectedFriendsCount > 0 ? _sendButtonTextEnabledMaterial : _sendButtonTextDisabledMaterial;
        }

        private void UpdateSelectAllButton()
        {
            // Equality picks which of the pair is visible. With nothing selectable, 0 equals 0, so
            // select none shows but is not interactable.
            var allSelected = _selectedFriendsCount == _selectableFriendsCount;
            _selectAllButton.gameObject.SetActive(!allSelected);
            _selectNoneButton.gameObject.SetActive(allSelected);
            
            var interactable = _selectableFriendsCount > 0 && !_hasFilter;
            _selectAllButton.interactable = interactable;
            _selectNoneButton.interactable = interactable;
        }

        public void OnSearchFriendsTextChange(string filterText)
        {
            // Clearing the text rebuilds the list view from the full sorted list.
            _hasFilter = !string.IsNullOrEmpty(filterText);

            if (_hasFilter)
            {
                FilterList(filterText);
            }
            else
            {
                SortAndSetFriendsList(_friends);
            }

            UpdateSelectAllButton();
        }

        /// <summary>
        /// Only the list view gets the subset; _friends stays complete, so sending and select all
        /// still cover every friend.
        /// </summary>
        private void FilterList(string filterText)
        {
            var filteredList = new List<GiftFriend>();
            foreach (var friend in _friends)
            {
                if (friend.IncludedInFilter(filterText))
                {
                    filteredList.Add(friend);
                }
            }

            SortAndSetFriendsList(filteredList);
        }

        public void OnSelectAllButtonClick()
        {
            AudioManager.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterOut);
            SetAllCheckState(true);
        }

        public void OnSelectNoneButtonClick()
        {
            AudioManager.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterOut);
            SetAllCheckState(false);
        }

        public void OnSendGiftsButtonClick()
        {
            var secretsKeys = new List<string>();

            // Analytics are recorded before the loop lowers _selectableFriendsCount, and also on a
            // click with nothing selected. "Sent all" needs every selectable friend chosen and at
            // least one of them.
            AnalyticsManager.GiftingSentAll = _selectedFriendsCount == _selectableFriendsCount && _selectableFriendsCount > 0;
            AnalyticsManager.NumberofGiftsSent = _selectedFriendsCount;

            foreach (var friend in _friends)
            {
                if (friend.IsSelected)
                {
                    secretsKeys.Add(friend.SecretKey);
                    friend.IsSelected = false;
                    friend.IsAlreadySentTo = true;
                    _selectableFriendsCount--;
                }
            }

            AnalyticsManager.NumberOfGiftableFriends = _selectableFriendsCount;

            // With nothing selected nothing is raised and no animation plays.
            if (secretsKeys.Count == 0)
            {
                return;
            }

            AudioManager.PlayFX(AudioManager.SoundFXType.PaytableZoom);
            SendGiftsClicked.SafeInvoke(secretsKeys);
            StartCoroutine(ShowGiftsSent());
        }

        /// <summary>
        /// Input stays locked for the whole clip. At the halfway point the list is re-sorted, the
        /// selection and filter are cleared, and State becomes NoFriends when no selectable friends
        /// remain. The lock is released before GiftsSentMessageEnded reports whether any friends
        /// are left to send to.
        /// </summary>
        private IEnumerator ShowGiftsSent()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Send Gifts Screen", "Gifts Sent Animation started"));
            _animator.SetTrigger(GIFT_SENT_ANIMATOR_STATE_NAME);
            // One frame lets the trigger take effect before the clip length is read.
            yield return null;
            var clipLength = _animator.GetCurrentAnimatorStateInfo(GIFTS_SENT_ANIMATOR_LAYER_INDEX).length;
            yield return new WaitForSeconds(clipLength / 2);
            SortAndSetFriendsList(_friends);
            Reset();
            var hasFriendsToSend = _selectableFriendsCount > 0;
            State = hasFriendsToSend ? SendGiftsViewState.FriendSelection : SendGiftsViewState.NoFriends;
            yield return new WaitForSeconds(clipLength / 2);
            InputManager.UnlockInput(_inputLock);
            GiftsSentMessageEnded.SafeInvoke(hasFriendsToSend);
        }

        /// <summary>
        /// Does nothing before SetFriends has supplied a list. It sets every friend, then refreshes
        /// the visible items so their checkmarks redraw.
        /// </summary>
        private void SetAllCheckState(bool checkState)
        {
            if (_friends == null)
            {
                return;
            }

            foreach (var friend in _friends)
            {
                friend.IsSelected = checkState;
            }

            _friendsListView.RefreshItems();
            UpdateSelectAllButton();
        }

        /// <summary>
        /// The placeholder is created once under the select-friends area and reused; showing it
        /// hides the friend selection content.
        /// </summary>
        public void ShowNoFriends()
        {
            if (_addMaties == null)
            {
                _addMaties = Instantiate(_addMatiesPrefab);
                _addMaties.transform.SetParent(_selectFriendsTransform, false);
            }

            _addMaties.SetActive(true);
            _selectFriendsContent.SetActive(false);
            AnalyticsManager.GiftSendScreenState = GiftSendScreenState.NoFriends;
        }

        /// <summary>
        /// Clears the selection, the search text and the button pair, returning the friend step to
        /// its initial look.
        /// </summary>
        public void Reset()
        {
            SetAllCheckState(false);
            _filterInputField.text = string.Empty;
            UpdateSelectAllButton();
        }
    }
}
