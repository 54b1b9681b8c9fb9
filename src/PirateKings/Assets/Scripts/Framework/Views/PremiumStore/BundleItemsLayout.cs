/*
 * Fills a fixed set of bundle slots, in order, with a resource sprite and an amount label for each
 * bundle item.
 */
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore
{
    public class BundleItemsLayout : MonoBehaviour
    {
        private const string CASH_FORMAT_STRING = "{0:n0}";

        [SerializeField]
        private Sprite _cashSprite;

        [SerializeField]
        private Sprite _spinsSprite;

        [SerializeField]
        private Sprite _shieldSprite;

        [SerializeField]
        private Sprite _dailyCoinSprite;

        [SerializeField]
        private BundleItemsLayoutItem[] _itemsLayouts;

        /// <summary>
        /// Maps the resource type to its slot sprite; it is filled once in Awake, so lookups made
        /// before Awake find nothing.
        /// </summary>
        private IDictionary<PlayerResourceType, Sprite> _bundleTypeToSprite =
            new Dictionary<PlayerResourceType, Sprite>();
        
        private void Awake()
        {
            _bundleTypeToSprite.Add(PlayerResourceType.Cash, _cashSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.Spins, _spinsSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.SlotMachineCoin, _dailyCoinSprite);
            _bundleTypeToSprite.Add(PlayerResourceType.Shield, _shieldSprite);
        }
        
        public void ApplyBundleItems(IList<BundleItem> bundleItems)
        {
            for (var i = 0; i < _itemsLayouts.Length; i++)
            {
                // The loop stops at whichever list is shorter. For example, with 4 slots and 2
                // items, slots 0 and 1 are filled and activated, and slots 2 and 3 are left as
                // they are.
                var doesItemsLayoutHaveNoBundleItem = i + 1 > bundleItems.Count;
                if (doesItemsLayoutHaveNoBundleItem)
                {
                    break;
                }

                var currentLayoutItem = _itemsLayouts[i];
                
                var bundleItem = bundleItems[i];
                // The indexer throws KeyNotFoundException for any resource type other than the
                // four added in Awake.
                var sprite = _bundleTypeToSprite[bundleItem.Valuable];
                var amountText = FormatAmountAccordingValuable(bundleItem.Valuable, bundleItem.Amount);
                
                currentLayoutItem.SetData(sprite , amountText);
                currentLayoutItem.gameObject.SetActive(true);
            }
        }

        private string FormatAmountAccordingValuable(PlayerResourceType valuable, long amount)
        {
            // Cash goes through the shared cash helper; any other type prints plainly, so 50 spins
            // shows as "50".
            switch (valuable)
            {
                case PlayerResourceType.Cash:
                    return CashAmountFormatHelper.GetStringForAmountWithPeriod(amount);
                default:
                    return amount.ToString();
            }
        }
    }
}
