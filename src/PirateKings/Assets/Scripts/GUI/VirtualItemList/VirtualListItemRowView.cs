using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    public abstract class VirtualListItemRowView<T> : MonoBehaviour
    {
        [SerializeField]
        private List<VirtualListItemView<T>> _itemViews = new List<VirtualListItemView<T>>();

        public int ItemsCount
        {
            get { return Mathf.Max(1, _itemViews.Count); }
        }

        public void Refresh(IList<T> items, int firstItemIndex)
        {
            for (int i = 0; i < _itemViews.Count; i++)
            {
                int itemIndex = firstItemIndex + i;
                bool hasItem = itemIndex < items.Count;
                _itemViews[i].gameObject.SetActive(hasItem);

                if (hasItem)
                {
                    _itemViews[i].Refresh(items[itemIndex]);
                }
            }
        }
    }
}
