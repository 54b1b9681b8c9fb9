/*
 * Runs a recycled leaderboard scroll list: a pool of _itemsCount rows is moved and re-indexed as
 * the scroll panel moves, standing in for _logicalItemCount entries. Content is bound from
 * outside. ItemNeedRefresh is raised with a row and whether it is an overlay, and row and overlay
 * clicks are hooked to ItemClicked when the pool is built. Init must come first: it builds the
 * pool on first use, sizes the panel, resets the scroll and refreshes rows and overlays. Only
 * after that do scroll callbacks reorder items. The selected player can also be pinned in a top or
 * bottom overlay; ReorderItems decides which one shows and LateUpdate applies it.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard
{
    public class LeaderboardItemList : MonoBehaviour
    {
        public event Action<LeaderBoardItem, bool> ItemNeedRefresh;
        public event Action<SimplePlayer, int> ItemClicked;

        [SerializeField]
        private Sprite _anyPlayerBg;
        [SerializeField]
        private Sprite _myPlayerBg;

        [SerializeField]
        private RectTransform _scrollPanelRectTransform;

        [SerializeField]
        private GameObject _listItemPrefab;

        [SerializeField]
        private RectTransform _topOverlay;
        [SerializeField]
        private RectTransform _bottomOverlay;
        [SerializeField]
        private RectTransform _bottomOverlayScrollHider;
        [SerializeField]
        private RectTransform _topOverlayScrollHider;
        [SerializeField]
        private RectTransform _itemsContainer;

        /// <summary>
        /// This is the scroll range over which the item container slides from _maxMarginFromTitle
        /// to _minMarginFromTitle below the top, which is 120 to 35 by default.
        /// </summary>
        [SerializeField]
        private float _maxMarginFromTitle = 120.0f;
        [SerializeField]
        private float _minMarginFromTitle = 35.0f;

        [SerializeField]
        [Range(1, 100)]
        private int _itemsCount = 10;

        [SerializeField]
        private float _bottomOverlayItemHeight = 120;
        [SerializeField]
        private float _bottomOverlayItemMargin = 15;

        private LeaderBoardItem[] _items;
        /// <summary>
        /// Holds the first visible entry from the last reorder; when it changes, RefreshItems runs.
        /// </summary>
        private int _firstItemIndex;
        /// <summary>
        /// A negative value means no highlighted player, and SetOverlayItems then hides both
        /// overlays.
        /// </summary>
        private int _selectedIndex;

        private int _logicalItemCount;
        private float _listItemHeight;
        private LeaderBoardItem _bottomOverlayItem;
        private LeaderBoardItem _topOverlayItem;
        private bool _isBottomOverlayActive;
        private bool _isTopOverlayActive;
        private bool _isInitialized;

        public void Init(int logicalCount, int selectedIndex) {
            _logicalItemCount = logicalCount;
            _selectedIndex = selectedIndex;

            if (_items == null) {
                CreateItemsAndRegister();
            }
            
            // With 10 entries of height 100 the panel is 10*100+120 = 1120 tall. It grows to 1135
            // when the selected index is below the count, or to 1240 when it is not, leaving room
            // for the bottom overlay.
            _scrollPanelRectTransform.sizeDelta = new Vector2(0, _logicalItemCount * _listItemHeight + _maxMarginFromTitle);
            bool isCurrentPlayerInTop10 = _selectedIndex < logicalCount;
            _scrollPanelRectTransform.sizeDelta += new Vector2(0, isCurrentPlayerInTop10 ? _bottomOverlayItemMargin : _bottomOverlayItemHeight);
            ResetScrollPosition();
            RefreshItems();
            SetOverlayItems();
            _isInitialized = true;
        }

        private void ResetScrollPosition() {
            _scrollPanelRectTransform.anchoredPosition = new Vector2(_scrollPanelRectTransform.anchoredPosition.x, 0);
            _topOverlay.gameObject.SetActive(false);
        }

        private void RefreshItems() {
            foreach (LeaderBoardItem item in _items)
            {
                // Rows past the last entry are hidden; for example, with 3 entries and a 10-row
                // pool, rows indexed 3 to 9 are hidden.
                if (item.Index < _logicalItemCount) {
                    item.gameObject.SetActive(true);
                    ItemNeedRefresh.SafeInvoke(item, false);
                } else {
                    item.gameObject.SetActive(false);
                }
            }
        }

        private void CreateItemsAndRegister()
        {
            // Every row takes the prefab's height, and both positioning and panel sizing rely on
            // it.
            _listItemHeight = _listItemPrefab.GetComponent<RectTransform>().rect.height;
            _items = new LeaderBoardItem[_itemsCount];

            for (var i = 0; i < _itemsCount; i++)
            {
                var itemObj = Instantiate(_listItemPrefab, Vector3.zero, Quaternion.identity);
                _items[i] = itemObj.GetComponent<LeaderBoardItem>();
                _items[i].Clicked += ItemClicked;
                _items[i].transform.SetParent(_itemsContainer, false);
                _items[i].RectTransform.anchoredPosition = new Vector2(_items[i].RectTransform.anchoredPosition.x, -i * _listItemHeight);
                _items[i].name += i;
                _items[i].Index = i;
            }

            LeaderBoardItem topOverlayItem = _topOverlay.GetComponentInChildren<LeaderBoardItem>(true);
            LeaderBoardItem bottomOverlayItem = _bottomOverlay.GetComponentInChildren<LeaderBoardItem>(true);
            topOverlayItem.Clicked += ItemClicked;
            bottomOverlayItem.Clicked += ItemClicked;
        }

        private void SetOverlayItems()
        {
            if (_selectedIndex < 0) {
                _topOverlay.gameObject.SetActive(false);
                _bottomOverlay.gameObject.SetActive(false);
                return;
            }

            _topOverlayItem = _topOverlay.GetComponentInChildren<LeaderBoardItem>(true);
            _bottomOverlayItem = _bottomOverlay.GetComponentInChildren<LeaderBoardItem>(true);
            _topOverlayItem.Index = _selectedIndex;
            _bottomOverlayItem.Index = _selectedIndex;
            ItemNeedRefresh.SafeInvoke(_topOverlayItem, true);
            ItemNeedRefresh.SafeInvoke(_bottomOverlayItem, true);
        }

        private void ReorderItems()
        {
            if (!_isInitialized) {
                return;
            }

            // With default margins, the container offset is scrollY-120 clamped to -120..-35:
            // scrollY 0 gives -120, 50 gives -70 and 200 gives -35.
            float itemsYOffset = Mathf.Clamp(_scrollPanelRectTransform.anchoredPosition.y - _maxMarginFromTitle, -_maxMarginFromTitle, -_minMarginFromTitle);
            _itemsContainer.anchoredPosition = new Vector2(0, itemsYOffset);
            // With default margins and a row height of 100, scrollY 300 gives floor(215/100) = 2
            // as the first entry. The leftover yOffset of 215 % 100 = 15 shifts the rows by part
            // of a row.
            int firstItemIndex = Mathf.FloorToInt((_scrollPanelRectTransform.anchoredPosition.y - _maxMarginFromTitle + _minMarginFromTitle) / _listItemHeight);
            firstItemIndex = Mathf.Clamp(firstItemIndex, 0, _logicalItemCount - 1);
            float yOffset = (_scrollPanelRectTransform.anchoredPosition.y - _maxMarginFromTitle + _minMarginFromTitle) % _listItemHeight;

            LeaderBoardItem lastItem = null;
            // While the container has not yet reached the minimum margin, rows are not shifted by
            // the fractional offset.
            bool isUnderTitle = itemsYOffset < -_minMarginFromTitle;

            for (var i = 0; i < _itemsCount; i++)
            {
                var item = _items[i];

                if (isUnderTitle) {
                    yOffset = 0;

                    // Under the title, the overlays are refreshed on the loop pass where the pool
                    // slot number equals the selected index.
                    if (i == _selectedIndex) {

                        RefreshOverlayItems();
                    }
                }

                item.RectTransform.anchoredPosition = new Vector2(0, -_listItemHeight * i + yOffset);
                item.Index = i + firstItemIndex;
                item.SetBackgroundImage(item.Index == _selectedIndex ? _myPlayerBg : _anyPlayerBg);

                // Remembers the pool row that currently shows the selected player, if there is
                // one.
                if (item.Index == _selectedIndex && item.Index < _logicalItemCount) {
                    lastItem = item;
                }
            }

            // This is a world-space test of whether the selected row has scrolled below the bottom
            // overlay.
            bool isOnBottomCollision = lastItem != null && lastItem.transform.position.y < _bottomOverlay.position.y;
            // The bottom overlay shows when the selected entry lies below the pooled rows (for
            // example, selected 50 with first entry 3) or when its row passes the bottom overlay.
            _isBottomOverlayActive = (lastItem == null && firstItemIndex < _selectedIndex) || isOnBottomCollision;
            // The top overlay shows once the list has scrolled to or past the selected entry and
            // the container is no longer under the title.
            _isTopOverlayActive = _selectedIndex <= firstItemIndex && _selectedIndex >= 0 && !isUnderTitle;

            // Rows are rebound only when the first entry changes, not on every scroll callback.
            if (_firstItemIndex != firstItemIndex)
            {
                _firstItemIndex = firstItemIndex;
                RefreshItems();
            }
        }

        private void SetOverlayItemsVisibilty(bool isBottomOverlayActive, bool isTopOverlayActive) {
            _bottomOverlay.gameObject.SetActive(isBottomOverlayActive);
            _bottomOverlayScrollHider.gameObject.SetActive(isBottomOverlayActive);
            _topOverlay.gameObject.SetActive(isTopOverlayActive);
            _topOverlayScrollHider.gameObject.SetActive(isTopOverlayActive);
        }

        /// <summary>
        /// The visibility computed in ReorderItems is applied once per frame here.
        /// </summary>
        private void LateUpdate() {
            SetOverlayItemsVisibilty(_isBottomOverlayActive, _isTopOverlayActive);
        }

        private void RefreshOverlayItems() {
            ItemNeedRefresh.SafeInvoke(_topOverlayItem, true);
            ItemNeedRefresh.SafeInvoke(_bottomOverlayItem, true);
        }

        /// <summary>
        /// Both scroll callbacks ignore their value, because ReorderItems reads the panel position
        /// directly.
        /// </summary>
        public void OnScrollValueChanged(Vector2 value)
        {
            ReorderItems();
        }

        public void OnScollBarValueChanged(float value)
        {
            ReorderItems();
        }
    }
}
