using MideRel;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Store
{
    public class PremiumStoreItemNew : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private GameObject _bestValueBadge;
        [SerializeField] private GameObject _bestSellerBadge;

        private PremiumItem _item;

        public void Init(PremiumItem item, int index)
        {
            _item = item;
            _amountText.text = item.Amount.ToString("N0");
            _priceText.text = JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(item.ID);
            _bestValueBadge.SetActive(item.IsItemBestValue);
            _bestSellerBadge.SetActive(item.IsItemBestSeller);
        }

        public void OnItemClicked()
        {
            JellyServiceLocator.GameplayEventBus.ReportPremiumItemClicked(_item);
        }
    }
}
