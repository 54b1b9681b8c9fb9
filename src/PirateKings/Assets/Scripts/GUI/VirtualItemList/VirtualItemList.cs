using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    public abstract class VirtualItemList<T> : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private VirtualListItemRowView<T> _rowPrefab;

        private readonly List<VirtualListItemRowView<T>> _rows = new List<VirtualListItemRowView<T>>();

        private IList<T> _items = new List<T>();

        private int _shownRowsCount;

        public void Init(IList<T> items)
        {
            _items = items;
            _shownRowsCount = (items.Count + _rowPrefab.ItemsCount - 1) / _rowPrefab.ItemsCount;

            while (_rows.Count < _shownRowsCount)
            {
                _rows.Add(Instantiate(_rowPrefab, _content, false));
            }

            for (int i = 0; i < _rows.Count; i++)
            {
                _rows[i].gameObject.SetActive(i < _shownRowsCount);
            }

            RefreshItems();
        }

        public void RefreshItems()
        {
            for (int i = 0; i < _shownRowsCount; i++)
            {
                _rows[i].Refresh(_items, i * _rowPrefab.ItemsCount);
            }
        }

        public void ScrollToPosition(int itemIndex)
        {
            int row = itemIndex / _rowPrefab.ItemsCount;
            _scrollRect.verticalNormalizedPosition = _shownRowsCount > 1 ? 1f - (float)row / (_shownRowsCount - 1) : 1f;
        }
    }
}
