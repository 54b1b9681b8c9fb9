using System;
using System.Collections;
using System.Linq;
using MideRel;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.IslandShop
{
    public class IslandShop : MonoBehaviour
    {
        private const string ANIMATOR_PARAM_OPEN = "IsOpen";
        private const string ANIMATOR_PARAM_TAB_SHOWING = "IsTabShowing";

        [SerializeField] private Animator _animator;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private IslandShopItem[] _items;
        [SerializeField] private float _slideTime = 0.5f;
        [SerializeField] private float _itemScale = 1f;
        [SerializeField] private bool _displayPricesInMillions = true;

        [Inject]
        public IslandShopSaleManager SaleManager { get; set; }

        private PlayerIsland _island;

        public bool IsOpen { get; private set; }

        public bool IsTabShowing { get; private set; }

        public int NotificationCount { get; private set; }

        public IEnumerator UpdateShop(PlayerIsland island)
        {
            JellyServiceLocator.CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            JellyServiceLocator.CkmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;
            SaleManager.SaleDataUpdated -= OnSaleDataUpdated;
            SaleManager.SaleDataUpdated += OnSaleDataUpdated;

            OnPlayerIslandChanged(island);
            SaleManager.GetSaleData();
            yield break;
        }

        public IEnumerator SetIslandShopVisibility(bool isVisible, bool animate)
        {
            IsTabShowing = isVisible;
            _animator.SetBool(ANIMATOR_PARAM_TAB_SHOWING, isVisible);
            if (animate)
            {
                yield return new WaitForSeconds(_slideTime);
            }
        }

        public void SlideOpen()
        {
            IsOpen = true;
            _animator.SetBool(ANIMATOR_PARAM_OPEN, true);
            SaleManager.GetSaleData();
        }

        public void OnTabClicked()
        {
            if (IsOpen)
            {
                StartCoroutine(WaitSlideClose());
            }
            else
            {
                SlideOpen();
            }
        }

        public IEnumerator WaitSlideClose()
        {
            if (!IsOpen)
            {
                yield break;
            }

            IsOpen = false;
            _animator.SetBool(ANIMATOR_PARAM_OPEN, false);
            yield return new WaitForSeconds(_slideTime);
        }

        public void EnableTouch()
        {
            _canvasGroup.interactable = true;
        }

        public bool IsItemOnSale(IslandItemType type, int level)
        {
            return GetSaleItem(type, level) != null;
        }

        public int GetItemBalance()
        {
            return (_island ?? JellyServiceLocator.CkmClient.LatestPlayerIslandImage).GetItemBalance();
        }

        private IslandShopSaleItem GetSaleItem(IslandItemType type, int level)
        {
            GetIslandShopSaleItemsResponse saleData = SaleManager.SaleData;
            if (saleData == null || saleData.Items == null)
            {
                return null;
            }

            return saleData.Items.FirstOrDefault(sale => sale.ItemType == type.ToString() && sale.ItemLevel == level);
        }

        private void OnSaleDataUpdated(GetIslandShopSaleItemsResponse response)
        {
            OnPlayerIslandChanged(_island);
        }

        private void OnPlayerIslandChanged(PlayerIsland island)
        {
            _island = island;
            long cash = JellyServiceLocator.CkmClient.LatestPlayerImage.Cash;
            NotificationCount = 0;
            foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
            {
                IslandShopItem shopItem = _items[(int)type];
                IslandItem item = island[type];
                IslandShopItemState state = item.IsDamaged ? IslandShopItemState.Damaged
                    : item.Level >= IslandManager.ITEM_MAX_LEVEL ? IslandShopItemState.Owned
                    : IslandShopItemState.Available;
                int priceLevel = state == IslandShopItemState.Available ? item.Level + 1 : item.Level;
                long price = IslandManager.GetItemPrice(island.Level, type, priceLevel);
                shopItem.SetItem(type, priceLevel, state, price, _itemScale, _displayPricesInMillions);

                IslandShopSaleItem sale = GetSaleItem(type, item.Level);
                if (sale != null)
                {
                    shopItem.SetSale(sale.Price, sale.RemainingTime, sale.SaleDuration, _displayPricesInMillions);
                }

                if (state != IslandShopItemState.Owned && shopItem.Price <= cash)
                {
                    NotificationCount++;
                }
            }
        }

        private void OnDestroy()
        {
            JellyServiceLocator.CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
        }
    }
}
