/*
 * Drives the friends panel: it keeps the full friend list, shows it sorted by name through the
 * virtual list view and updates the count caption. Search text goes through a throttled UniRx
 * subject, so filtering runs only once typing pauses. It then either narrows the list by name or
 * restores the full sorted list when the text is empty. It also switches between the empty and
 * populated layouts, plays the close animation and raises an event for the add button.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using MideRel;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesView : View
    {
        public event Action OnAddNewButton;

        [SerializeField]
        private TextMeshProUGUI _totalFriendsText;
        [SerializeField]
        private GameObject _noFriendsGameObject;
        [SerializeField]
        private GameObject _friendsListGameObject;
        [SerializeField]
        private MyMatiesListView _myMatiesListView;
        [SerializeField]
        private InputField _inputField;
        [SerializeField] private Animator _animator;
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        private List<MyMatiesViewData> _friends;
        /// <summary>
        /// Each keystroke is pushed here; the throttled subscription made in Awake sees only the
        /// latest text, and only after no new value arrives for the throttle period.
        /// </summary>
        private readonly Subject<string> _searchFieldTexChangedSubject = new Subject<string>();
        
        /// <summary>
        /// This is read once in Awake, so changing it afterwards does not alter the throttle of the
        /// existing subscription.
        /// </summary>
        [Range(0.1f, 2f)]
        [SerializeField]
        private float _throttelingTime = 0.5f;

        private readonly IComparer<MyMatiesViewData> _myMatiesViewDataComparer =
            new MyMatiesViewData.MyMatiesViewDataComparer();

        protected override void Awake() {
            base.Awake();
            _searchFieldTexChangedSubject.Throttle(TimeSpan.FromSeconds(_throttelingTime)).Subscribe(OnSearchTextThrottleEnd);
        }

        public void InitializeFriendsList(List<MyMatiesViewData> friends) {
            // The same list instance is kept and then sorted in place, so _friends ends up in name
            // order and the caller's list is reordered too.
            _friends = friends;
            SortAndSetFriendsList(friends);
        }

        public void OnSearchFriendsTextChange(string textForFilter) {
            _searchFieldTexChangedSubject.OnNext(textForFilter);
        }

        /// <summary>
        /// Empty or null text restores the full list; otherwise "jo" keeps both "John" and "BJORN",
        /// because matching is a case-insensitive substring test.
        /// </summary>
        private void OnSearchTextThrottleEnd(string textForFilter) {
            var isFilterTextActive = !string.IsNullOrEmpty(textForFilter);
            if (isFilterTextActive) {
                FilterList(textForFilter);
            }
            else {
                SortAndSetFriendsList(_friends);
            }
        }

        private void FilterList(string filterText) {
            // A new list is built so _friends still holds every friend for later searches;
            // InitializeFriendsList must have run first.
            var filteredList = new List<MyMatiesViewData>();
            foreach (var friend in _friends) {
                var containsByCaseInsensitive = friend.SimplePlayer.Name.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
                if (containsByCaseInsensitive) {
                    filteredList.Add(friend);
                }
            }

            SortAndSetFriendsList(filteredList);
        }

        public void SortAndSetFriendsList(List<MyMatiesViewData> friends) {
            friends.Sort(_myMatiesViewDataComparer);
            _myMatiesListView.Init(friends);
            SetMatiesCountText(friends);
        }

        private void SetMatiesCountText(List<MyMatiesViewData> friends) {
            int matiesCount;
            if (friends.IsNullOrEmpty())
            {
                matiesCount = 0;
            }
            else
            {
                matiesCount = friends.Count;
            }
            // Only a count of exactly one uses the singular: 0 gives "0 Mateys", 1 gives "1 Matey"
            // and 3 gives "3 Mateys".
            var caption = " Mateys";
            if(matiesCount == 1)
            {
                caption = " Matey";
            }
            _totalFriendsText.text = matiesCount + caption;
        }

        public void SetNoFriendsState() {
            _noFriendsGameObject.SetActive(true);
            _friendsListGameObject.SetActive(false);
        }

        public void SetWithFriendsView() {
            _noFriendsGameObject.SetActive(false);
            _friendsListGameObject.SetActive(true);
        }

        public void OnAddNewBtn() {
            OnAddNewButton.SafeInvoke();
        }

        public void Close()
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            ClearSearchInputField();
        }

        public void ClearSearchInputField()
        {
            _inputField.text = string.Empty;
        }
    }
}
