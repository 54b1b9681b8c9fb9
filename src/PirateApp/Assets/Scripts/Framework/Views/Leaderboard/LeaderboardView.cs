/*
 * Shows either the global or the friends leaderboard. The item list is given only a row count and
 * the player's index, and asks back for each row through ItemNeedRefresh, which this view answers
 * from _highScores. Global rows come from the server data, with the player's entry replaced by
 * login data and re-sorted when it falls inside the list. Friends rows come from FriendsManager
 * with the player appended and sorted. When the leaderboard data is not loaded yet, SetLeaderBoard
 * requests it and returns, so it has to be called again later. Show and hide animate this whole
 * view and wait for the clip length.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

#endregion

namespace PirateKings.Assets.Scripts.Framework.Views.Leaderboard
{
    public class LeaderboardView : View, ITopWoodBarContent
    {
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";
        
        [SerializeField]
        private Sprite _topWoodBarIcon;

        [SerializeField]
        private LeaderboardItemList _itemList;

        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private GameObject _scrollBar;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private GameObject _addMatiesPrefab;

        [SerializeField]
        private GameObject _leaderboardContent;

        /// <summary>
        /// Backing list for every row the item list draws; rebuilt on each SetLeaderBoard call.
        /// </summary>
        private List<SimplePlayer> _highScores;
        private bool _isInitialized;
        private GameObject _addMaties;

        /// <summary>
        /// Only read when the tab buttons are built in Awake, so the friends tab starts pressed.
        /// </summary>
        private LeaderBoardType _leaderBoardType = LeaderBoardType.Friends;

        public event Action<SimplePlayer, int> LeaderBoardItemClicked;

        public event Action CloseButtonClicked;

        [Inject]
        public LeaderboardDataManager LeaderboardDataManager { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        public Sprite TopWoodBarIcon
        {
            get { return _topWoodBarIcon; }
        }

        public List<TopWoodBarButtonData> Buttons { get; private set; }

        #region Unity Lifecycle

        protected override void Awake()
        {
            base.Awake();
            SetTopWoodBarContent();
        }

        #endregion

        public void Init()
        {
            // Adds the delegate the event holds at this moment, so listeners must subscribe before
            // Init runs to be forwarded.
            _itemList.ItemClicked += LeaderBoardItemClicked;
            ListenToListItemRefreshRequests();
            _isInitialized = true;
        }

        public void SetLeaderBoard(LeaderBoardType leaderBoardType)
        {
            if (_isInitialized == false)
            {
                Init();
            }

            // With no data loaded, the request is made and nothing is drawn on this call.
            if (LeaderboardDataManager.LeaderboardData == null)
            {
                LeaderboardDataManager.GetLeaderboardData(null);
                return;
            }

            var data = LeaderboardDataManager.LeaderboardData;

            // Without a player position there is no index to highlight, so the list is left as it
            // was.
            if (data.LeaderboardPosition == null || leaderBoardType == LeaderBoardType.None)
            {
                return;
            }

            SimplePlayer[] highScores = null;
            var playerLeaderboardIndex = 0;

            switch (leaderBoardType)
            {
                case LeaderBoardType.Global:
                {
                    highScores = data.GlobalHighScores;
                    playerLeaderboardIndex = data.LeaderboardPosition.GlobalPosition;

                    // Missing global scores leave the title and content untouched.
                    if (highScores == null)
                    {
                        return;
                    }
                    
                    _title.text = PirateKingStrings.TopPirates;

                    // Switching back to global hides any add-maties placeholder and shows the list
                    // again. The friends branch leaves both as they are.
                    if (_addMaties != null)
                    {
                        _addMaties.SetActive(false);
                    }

                    _leaderboardContent.SetActive(true);
                    break;
                }
                case LeaderBoardType.Friends:
                {
                    highScores = FriendsManager.Friends.ToArray();
                    playerLeaderboardIndex = data.LeaderboardPosition.FriendsPosition;
                    _title.text = PirateKingStrings.TopFriends;
                    break;
                }
            }

            // A new list is made, so later inserts and sorts do not touch the server or friends
            // arrays.
            _highScores = new List<SimplePlayer>(highScores);
            
            if (leaderBoardType == LeaderBoardType.Friends)
            {
                playerLeaderboardIndex = AddCurrentPlayerToListAndGetUpdatedIndex();
            }

            if (leaderBoardType == LeaderBoardType.Global)
            {
                playerLeaderboardIndex = UpdateCurrentPlayerAndGetUpdatedIndex(playerLeaderboardIndex);
            }

            _itemList.Init(_highScores.Count, playerLeaderboardIndex);
        }

        public IEnumerator HideContent(bool stayActive = false)
        {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            yield return null;
            var clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
            gameObject.SetActive(stayActive);
        }

        public IEnumerator ShowContent()
        {
            gameObject.SetActive(true);
            _animator.SetTrigger(CONTENT_OPEN_STATE_NAME);
            yield return null;
            var clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
        }

        public void ShowAddMaties()
        {
            if (_addMaties == null)
            {
                _addMaties = Instantiate(_addMatiesPrefab);
                _addMaties.transform.SetParent(transform, false);
            }

            _addMaties.SetActive(true);
            _leaderboardContent.SetActive(false);
        }

        public void OnCloseLeaderboardClicked()
        {
            CloseButtonClicked.SafeInvoke();
        }

        /// <summary>
        /// Example: position 5 in 100 rows removes the old copy, inserts the login copy at 5, sorts
        /// and returns its new index. A position of at least the row count only removes the copy
        /// and returns the position unchanged. A negative position leaves the list and the index as
        /// they are. The login player object is given the session key before use.
        /// </summary>
        private int UpdateCurrentPlayerAndGetUpdatedIndex(int playerIndex)
        {
            var mainPlayerWithSecretKey = LoginResponseContainer.LoginResponse.PlayerMetaData;
            mainPlayerWithSecretKey.SecretKey = LoginResponseContainer.LoginResponse.Key;

            var highScoresCount = _highScores.Count;
            var updatedPlayerMainIndex = playerIndex;

            if (playerIndex >= 0 && playerIndex < highScoresCount)
            {
                RemoveCurrentPlayerFromList(mainPlayerWithSecretKey);
                _highScores.Insert(playerIndex, mainPlayerWithSecretKey);
                // Sort with no comparer uses SimplePlayer's own default ordering.
                _highScores.Sort();
                updatedPlayerMainIndex = _highScores.GetIndexOf(mainPlayerWithSecretKey);
            }
            else if (playerIndex >= highScoresCount)
            {
                RemoveCurrentPlayerFromList(mainPlayerWithSecretKey);
            }

            return updatedPlayerMainIndex;
        }

        /// <summary>
        /// Matches by Equals. If several rows match, the last one found is the one removed, and at
        /// most one row is removed.
        /// </summary>
        private void RemoveCurrentPlayerFromList(SimplePlayer currentPlayer)
        {
            var itemsCount = _highScores.Count;

            SimplePlayer oldCopyOfMainPlayer = null;
            for (var i = 0; i < itemsCount; i++)
            {
                if (_highScores[i].Equals(currentPlayer))
                {
                    oldCopyOfMainPlayer = _highScores[i];
                }
            }

            if (oldCopyOfMainPlayer != null)
            {
                _highScores.Remove(oldCopyOfMainPlayer);
            }
        }

        /// <summary>
        /// Appends the login player without removing any existing copy, then sorts and returns the
        /// player's index.
        /// </summary>
        private int AddCurrentPlayerToListAndGetUpdatedIndex()
        {
            var player = LoginResponseContainer.LoginResponse.PlayerMetaData;
            _highScores.Add(player);
            _highScores.Sort();
            return _highScores.GetIndexOf(player);
        }

        private void OnListItemRefreshRequired(LeaderBoardItem item, bool isMainPlayer)
        {
            // The main player's row is drawn from login data even when its index is past the end;
            // other rows beyond the list are skipped.
            if (isMainPlayer == false && item.Index >= _highScores.Count)
            {
                return;
            }

            // Row position as a 0–1 fraction, for example index 3 of 7 rows gives 3/6 = 0.5. Max
            // with 1 keeps a one-row list from dividing by zero.
            var scrollPosition = (float) item.Index / Mathf.Max(_highScores.Count - 1, 1);

            if (isMainPlayer)
            {
                item.Refresh(LoginResponseContainer.LoginResponse.PlayerMetaData, scrollPosition);
            }
            else
            {
                item.Refresh(_highScores[item.Index], scrollPosition);
            }
        }

        private void ListenToListItemRefreshRequests()
        {
            // Removing before adding keeps a single subscription when Init runs more than once.
            _itemList.ItemNeedRefresh -= OnListItemRefreshRequired;
            _itemList.ItemNeedRefresh += OnListItemRefreshRequired;
        }

        /// <summary>
        /// Runs in Awake, so the pressed tab reflects the default type rather than any later
        /// SetLeaderBoard call.
        /// </summary>
        private void SetTopWoodBarContent()
        {
            Buttons = new List<TopWoodBarButtonData>();
            var globalButton = new TopWoodBarButtonData()
            {
                Text = PirateKingStrings.Global,
                IsPressed = (_leaderBoardType == LeaderBoardType.Global)
            };

            var friendsButton = new TopWoodBarButtonData()
            {
                Text = PirateKingStrings.Friends,
                IsPressed = (_leaderBoardType == LeaderBoardType.Friends)
            };

            Buttons.Add(globalButton);
            Buttons.Add(friendsButton);
        }
    }
}
