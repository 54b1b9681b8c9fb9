/*
 * Drives one island shop tile. SetItem takes an item type, level, state and price, turns a damaged
 * item's price into a repair price, writes the price text, builds the tile's UI sprite from a tk2d
 * sprite collection and scales the tile's layout width. The derived flags and the price live in
 * fields and are pushed to the Animator as bools, at once when the tile is active and otherwise on
 * OnEnable. SetSale can then swap in a sale price and start a countdown, a duration clock and
 * per-second analytics, which stop when the timer ends. OnRelease forwards the press to the
 * tutorial, analytics and the player's island.
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.GUI.IslandShop
{
    public class IslandShopItem : MonoBehaviour
    {
        /// <summary>
        /// Fraction of the purchase price charged for a repair when the login response does not
        /// enable its own modifier.
        /// </summary>
        private const float DEFAULT_REPAIR_MULTIPLIER = 0.5f;
    
        private const string ANIMATOR_PARAM_DAMAGED = "IsDamaged";
        private const string ANIMATOR_PARAM_ENOUGH_CASH = "IsEnoughCash";
        private const string ANIMATOR_PARAM_ENABLED = "IsEnabled";
        private const string ANIMATOR_PARAM_OWNED = "IsPurchased";
        private const string ANIMATOR_PARAM_SALE = "IsOnSale";

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private TextMeshProUGUI _priceTextEnabled;
        [SerializeField]
        private TextMeshProUGUI _priceTextDisabled;
        [SerializeField]
        private TextMeshProUGUI _specialText;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private StopWatch _saleTimer;
        [SerializeField]
        private DurationClock _clock;
        [SerializeField]
        private GameObject _saleEnding;
        [SerializeField]
        private CashDisplayer _disabledTextCashDisplayer;
        [SerializeField]
        private CashDisplayer _enabledTextCashDisplayer;
    
        private bool _isDamaged;
        private bool _isOwned;
        private bool _isEnabled;
        private bool _isOnSale;
        private long _price;
        private float _initialWidth;
        /// <summary>
        /// Horizontal anchors for TPackerCW sprites, indexed by level minus one, so only levels 1
        /// to 5 are valid there.
        /// </summary>
        private readonly float[] ITEM_OFFSET = new float[] { 0.3f, 0.2f, 0.15f, 0.1f, 0f };
        
        public IslandItemType IslandItemType { get; private set; }

        public long Price { get { return _price; } }
        
        private void Awake()
        {
            // The prefab's layout width is captured once so SetItem scales from it; scaling
            // minWidth itself would compound across calls, e.g. 200 at scale 0.75 stays 150
            // instead of shrinking again.
            _initialWidth = gameObject.GetComponent<LayoutElement>().minWidth;
        }

        private void OnEnable()
        {
            // SetItem and SetSale only touch the Animator while the object is active in the
            // hierarchy, so the stored flags are reapplied here when it becomes active.
            SetAnimatorStates();
        }

        private void SetAnimatorStates()
        {
            _animator.SetBool(ANIMATOR_PARAM_OWNED, _isOwned);
            _animator.SetBool(ANIMATOR_PARAM_DAMAGED, _isDamaged);
            _animator.SetBool(ANIMATOR_PARAM_ENABLED, _isEnabled);
            // Cash sufficiency is not stored; it is rechecked against the latest player image each
            // time states are pushed.
            _animator.SetBool(ANIMATOR_PARAM_ENOUGH_CASH, _price <= JellyServiceLocator.CkmClient.LatestPlayerImage.Cash);
            _animator.SetBool(ANIMATOR_PARAM_SALE, _isOnSale);
        }

        private long GetItemRepairPrice(long purchasePrice)
        {
            float repairsModifier = DEFAULT_REPAIR_MULTIPLIER;
            if (LoginResponseContainer.LoginResponse.IsRepairModifierEnabled)
            {
                repairsModifier = LoginResponseContainer.LoginResponse.RepairItemPriceModifier;
            }

            // The cast truncates: with the default 0.5, a price of 1001 repairs for 500.
            return (long)(purchasePrice*repairsModifier);
        }

        public void SetItem(IslandItemType type, int level, IslandShopItemState state, long price, float itemScale, bool displayPricesInMillions, tk2dSpriteCollectionData spriteCollectionData = null)
        {
            IslandItemType = type;

            LayoutElement layoutElement = gameObject.GetComponent<LayoutElement>();
            layoutElement.minWidth = _initialWidth*itemScale;

            // A damaged item shows its repair price and the fix label; it also counts as owned
            // below, so SetSale ignores it.
            _isDamaged = state == IslandShopItemState.Damaged;
            if (_isDamaged)
            {
                price = GetItemRepairPrice(price);
                _specialText.text = "fix";
            }
            _isOwned = state == IslandShopItemState.Damaged || state == IslandShopItemState.Owned;
            _isEnabled = state != IslandShopItemState.Locked;
            // Any sale set by an earlier SetSale is cleared, so the regular price is written and
            // SetSale must be called again for a sale.
            _isOnSale = false;
            if (!_isOnSale)
            {
                SetItemPrice(price, displayPricesInMillions);
            }

            if (spriteCollectionData != null)
            {
                SetItemImage(type, level, spriteCollectionData, itemScale);
            }

            if (gameObject.activeInHierarchy)
            {
                SetAnimatorStates();
            }
        }

        private void SetItemPrice(long price, bool inMillions)
        {
            _price = price;

            if (inMillions)
            {
                _enabledTextCashDisplayer.DisplayCash(price);
                _disabledTextCashDisplayer.DisplayCash(price);
            }
            else
            {
                // N0 adds group separators and no decimals in the current culture, e.g. 1234567
                // becomes 1,234,567 under an English culture.
                _priceTextEnabled.text = price.ToString("N0");
                _priceTextDisabled.text = price.ToString("N0");
            }
        }

        private void SetItemImage(IslandItemType type, int level, tk2dSpriteCollectionData collectionData, float itemScale)
        {
            // Finds the sprite by item name and level, then cuts its pixel rectangle from the
            // collection's first texture by multiplying UVs by the texture size.
            string slotName = ItemContainerBase.GetItemName(type, level, false);
            tk2dSpriteDefinition sprite = collectionData.GetSpriteDefinition(slotName);
            var collectionDataTexture = (Texture2D)collectionData.textures[0];
            float startX = sprite.uvs[0].x * collectionDataTexture.width;
            float startY = sprite.uvs[0].y * collectionDataTexture.height;
            float width;
            float height;
            // For None, width runs from UV corner 0 to 1 and height from corner 1 to 2; for Tk2d
            // and TPackerCW, width runs from corner 0 to 2 and height from 0 to 1. Tk2d also
            // rotates the image 90 degrees about a left-middle pivot, while TPackerCW stays
            // upright and shifts its anchor by level.
            switch (sprite.flipped)
            {
                case tk2dSpriteDefinition.FlipMode.None:
                    width = (sprite.uvs[1].x - sprite.uvs[0].x) * collectionDataTexture.width;
                    height = (sprite.uvs[2].y - sprite.uvs[1].y) * collectionDataTexture.height;
                    _image.transform.rotation = Quaternion.Euler(0, 0, 0);
                    _image.rectTransform.pivot = new Vector2(0.5f, 0);
                    _image.rectTransform.anchorMin = new Vector2(0.5f, 0);
                    _image.rectTransform.anchorMax = new Vector2(0.5f, 0);
                    break;
                case tk2dSpriteDefinition.FlipMode.Tk2d:
                    width = (sprite.uvs[2].x - sprite.uvs[0].x) * collectionDataTexture.width;
                    height = (sprite.uvs[1].y - sprite.uvs[0].y) * collectionDataTexture.height;
                    _image.rectTransform.anchorMin = new Vector2(0.5f, 0);
                    _image.rectTransform.anchorMax = new Vector2(0.5f, 0);
                    _image.rectTransform.pivot = new Vector2(0, 0.5f);
                    _image.transform.rotation = Quaternion.Euler(0, 0, 90);
                    break;
                case tk2dSpriteDefinition.FlipMode.TPackerCW:
                    width = (sprite.uvs[2].x - sprite.uvs[0].x) * collectionDataTexture.width;
                    height = (sprite.uvs[1].y - sprite.uvs[0].y) * collectionDataTexture.height;
                     _image.transform.rotation = Quaternion.Euler(0, 0, 0);
                    _image.rectTransform.pivot = new Vector2(0.5f, 0);
                    // Example: level 2 anchors the image at 0.2 of the tile width; level 0 or
                    // above 5 throws IndexOutOfRangeException.
                    _image.rectTransform.anchorMin = new Vector2(ITEM_OFFSET[level - 1], 0);
                    _image.rectTransform.anchorMax = new Vector2(ITEM_OFFSET[level - 1], 0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            var rect = new Rect(startX, startY, width, height);
            // A new centred-pivot Sprite is created on each call, and the image is scaled
            // uniformly by itemScale.
            Sprite newSprite = Sprite.Create(collectionDataTexture, rect, new Vector2(0.5f, 0.5f));
            _image.sprite = newSprite;
            _image.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
        }

        public void OnRelease()
        {
            TutorialManager.Instance.OnShopItemPressed();
            
            AnalyticsManager.SetIslandShopItemSale(_isOnSale);
            // Analytics first records whether the press happened during a sale, then the item type
            // and damaged flag go to the island's build attempt.
            IslandManager.Instance.PlayerIsland.TryBuildingItem(IslandItemType, _isDamaged);
        }

        public void SetSale(long price, int remainingTime, int totalTime, bool showPriceInMillions)
        {
            // Sales apply only to unowned items; damaged items count as owned, so they never get
            // one.
            if (_isDamaged || _isOwned)
            {
                return;
            }

            _saleEnding.SetActive(false);

            _isOnSale = true;
            SetItemPrice(price, showPriceInMillions);

            _saleTimer.StartTimer(remainingTime);
            // Removing each handler before adding it keeps repeated SetSale calls from registering
            // it twice, which would double the analytics reports.
            _saleTimer.End -= OnSaleEnd;
            _saleTimer.End += OnSaleEnd;

            JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
            JellyServiceLocator.CoroutineService.EachSecond += OnSecondPassed;

            _clock.StartTimer(remainingTime, totalTime);

            if (gameObject.activeInHierarchy)
            {
                SetAnimatorStates();
            }
        }

        private void OnSecondPassed()
        {
            AnalyticsManager.SetIslandShopItemSaleTimer(_saleTimer.RemainingSeconds);
        }

        private void OnSaleEnd()
        {
            // _isOnSale stays true after the timer ends; only the marker appears and the
            // per-second analytics stop.
            _saleEnding.SetActive(true);

            JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
        }
    }
}
