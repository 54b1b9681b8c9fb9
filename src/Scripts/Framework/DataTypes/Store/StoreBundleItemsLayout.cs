/*
 * Unity component that fills its serialized layout slots from a list of bundle items, one item per
 * slot in order, or hides every slot's icons.
 */
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class StoreBundleItemsLayout : MonoBehaviour
    {
        [SerializeField]
        private StoreBundleLayoutItem[] _layoutItems;
        
        public void ConfigureLayout(IList<BundleItem> parameters)
        {
            // Iterates over slots, not items, so the list must hold at least as many items as
            // there are slots or the indexing throws.
            for(int i = 0; i < _layoutItems.Length; i++)
            {
                var layoutItem = _layoutItems[i];
                var bundleItem = parameters[i];
                
                layoutItem.ConfigureItem(bundleItem);
            }
        }

        public void HideAllItems()
        {
            foreach (var layoutItem in _layoutItems)
            {
                layoutItem.TurnAllItemsOff();
            }
        }
    }
}
