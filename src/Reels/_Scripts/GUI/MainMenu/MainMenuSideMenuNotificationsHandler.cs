/*
 * Keeps the side menu's notification badges up to date. Each item counter stores its own count,
 * and the total badge is the sum of six of them, recomputed after each change. Start seeds the
 * daily-bonus counter from the slot machine's coin count, zeros the news and shop counters, and
 * derives the My Pirates badge from chest price versus cash. It also hides the repair indicator
 * and activates the My Islands badge only while the island cash collector is enabled and locked.
 * It then subscribes to event-bus events that update single counters, and OnDestroy removes those
 * subscriptions. Unread news is added either at once, if NewsManager is already initialized, or
 * when its Initialized event fires.
 */
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuSideMenuNotificationsHandler : MonoBehaviour
    {
        [SerializeField]
        private MainMenuNotificationCounter _totalNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _newsNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _shopNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _dailyBonusNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _myIslandsNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _myPiratesNotificationCounter;

        [SerializeField]
        private MainMenuNotificationCounter _freeChestVideoNotificationCounter;

        [SerializeField]
        private MainMenuRepeirIndicator _islandViewRepairIndicator;

        private void Start()
        {
            InitializeCounters();
            SubscribeOnGameplayEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromGameplayEvents();
        }

        /// <summary>
        /// These properties read the counters back, so each counter's stored count is the only
        /// record of that item's value.
        /// </summary>
        private int NewsCount
        {
            get { return _newsNotificationCounter.NotificationsCount; }
        }

        private int ShopAvailableItemsCount
        {
            get { return _shopNotificationCounter.NotificationsCount; }
        }

        private int DailyBonusCoinsCount
        {
            get { return _dailyBonusNotificationCounter.NotificationsCount; } 
        }

        private int MyIslandsAvailableActions
        {
            get { return _myIslandsNotificationCounter.NotificationsCount; }
        }

        private int MyPiratesNotificationsCount
        {
            get { return _myPiratesNotificationCounter.NotificationsCount; }
        }

        private int FreeChestVideoNotificationCount
        {
            get { return _freeChestVideoNotificationCounter.NotificationsCount; }
        }

        private void InitializeCounters()
        {
            // A missing slot machine gives a daily-bonus count of 0 instead of an exception.
            int dailyCoinsNumber = (JellySingletonHolder<SlotMachine, SlotMachine>.Instance == null ? 0 : JellySingletonHolder<SlotMachine, SlotMachine>.Instance.CoinCount);

            _dailyBonusNotificationCounter.SetNotificationsCount(dailyCoinsNumber);

            _newsNotificationCounter.SetNotificationsCount(0);
            _shopNotificationCounter.SetNotificationsCount(0);

            // This also recomputes the total, but returns early when chest data is not loaded yet,
            // so the total is computed again below either way.
            SetMyPiratesNotificationCounter();

            UpdateTotalNotificationsCount();

            // Shown again only through the damaged-items event, which sets the indicator's object
            // active.
            _islandViewRepairIndicator.Hide();

            // Uses the name as it stands; the value is true only when the collector exists, is
            // enabled and is locked.
            bool didOpenIslandShop = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance != null && JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled && JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked;
                 
            // The total still reads this counter's count whether or not its object is active.
            SetMyIslandsNotificationsActivity(didOpenIslandShop);
        }

        private void SetMyPiratesNotificationCounter()
        {
            // Without chest data the badge and total are left as they are; the
            // PirateSettingsLoaded subscription runs this again once the settings load.
            if(MideRel.JellyServiceLocator.PirateAvatarController.ChestButtonData == null)
            {
                return;
            }

            long price = MideRel.JellyServiceLocator.PirateAvatarController.ChestButtonData.Price;

            CKMClient ckmClient = MideRel.JellyServiceLocator.CkmClient;

            long playerCurrentCash = ckmClient.LatestPlayerImage.Cash;

            // The badge holds 1 or 0. With a price of 1000, a cash balance of 1000 gives 1 and 999
            // gives 0.
            if(playerCurrentCash >= price)
            { 
                _myPiratesNotificationCounter.SetNotificationsCount(1);
            }
            else
            {
                _myPiratesNotificationCounter.SetNotificationsCount(0);
            }

            UpdateTotalNotificationsCount();
        }

        private void SetMyIslandsNotificationsActivity(bool isActive)
        {
            _myIslandsNotificationCounter.gameObject.SetActive(isActive);

            if(isActive)
            {
                _myIslandsNotificationCounter.SetNotificationsCount(0);
            }
        }

        #region Events handlers
        private void SubscribeOnGameplayEvents()
        {
            // Removing before adding keeps each handler attached once, even if this method runs
            // more than once.
            MideRel.JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged -= OnDailyBonusCoinsCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged  += OnDailyBonusCoinsCountChanged;

            MideRel.JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged -= OnAvailableMiningPiratesCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged  += OnAvailableMiningPiratesCountChanged;

            MideRel.JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged -= OnAvailableShopItemsCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged  += OnAvailableShopItemsCountChanged;

            MideRel.JellyServiceLocator.GameplayEventBus.NewsAmountChanged -= OnNewsAmountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.NewsAmountChanged  += OnNewsAmountChanged;

            MideRel.JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged -= OnIslandHasDamagedItemsChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged  += OnIslandHasDamagedItemsChanged;

            MideRel.JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged -= OnPlayerVisualCashAmountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged += OnPlayerVisualCashAmountChanged;

            MideRel.JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded -= SetMyPiratesNotificationCounter;
            MideRel.JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded += SetMyPiratesNotificationCounter;

            MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= UpdateTotalNotificationsCount;
            MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday  += UpdateTotalNotificationsCount;

            // Unread news is counted now if NewsManager is ready; otherwise ProcessNews waits for
            // its Initialized event.
            if(JellySingletonHolder<NewsManager, NewsManager>.Instance.IsInit)
            {
                ProcessNews();
            }
            else
            {
                JellySingletonHolder<NewsManager, NewsManager>.Instance.Initialized -= ProcessNews;
                JellySingletonHolder<NewsManager, NewsManager>.Instance.Initialized += ProcessNews;
            }
        }

        /// <summary>
        /// The new amount is ignored; the check reads the cash from the client's latest player
        /// image instead.
        /// </summary>
        private void OnPlayerVisualCashAmountChanged(long newAmount)
        {
            SetMyPiratesNotificationCounter();
        }

        private void OnIslandHasDamagedItemsChanged(bool hasDamagedItems)
        {
            // The repair indicator is not part of the sum, but the total is recomputed anyway.
            _islandViewRepairIndicator.gameObject.SetActive(hasDamagedItems);
            UpdateTotalNotificationsCount();
        }

        private void OnNewsAmountChanged(int newsAmount)
        {
            _newsNotificationCounter.SetNotificationsCount(newsAmount);
            UpdateTotalNotificationsCount();
        }

        private void OnAvailableShopItemsCountChanged(int availableItemsCount)
        {
            _shopNotificationCounter.SetNotificationsCount(availableItemsCount);
            UpdateTotalNotificationsCount();
        }

        private void OnAvailableMiningPiratesCountChanged(int minersCount)
        {
            _myIslandsNotificationCounter.SetNotificationsCount(minersCount);
            UpdateTotalNotificationsCount();
        }

        private void OnDailyBonusCoinsCountChanged(int coinsCount)
        {
            _dailyBonusNotificationCounter.SetNotificationsCount(coinsCount);
            UpdateTotalNotificationsCount();
        }

        private void UnsubscribeFromGameplayEvents()
        {
            MideRel.JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged -= OnDailyBonusCoinsCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged -= OnAvailableMiningPiratesCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged -= OnAvailableShopItemsCountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.NewsAmountChanged -= OnNewsAmountChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged -= OnIslandHasDamagedItemsChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged -= OnPlayerVisualCashAmountChanged;

            MideRel.JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded -= SetMyPiratesNotificationCounter;
            MideRel.JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= UpdateTotalNotificationsCount;

            // Only the NewsManager instance is null-checked before its event is removed.
            if(JellySingletonHolder<NewsManager, NewsManager>.Instance != null)
            {
                JellySingletonHolder<NewsManager, NewsManager>.Instance.Initialized -= ProcessNews;
            }
        }

        private void ProcessNews()
        {
            OnProcessNews(JellySingletonHolder<NewsManager, NewsManager>.Instance.SortedNews, JellySingletonHolder<NewsManager, NewsManager>.Instance.AmountUnread, JellySingletonHolder<NewsManager, NewsManager>.Instance.ReceivedWhilePlaying, JellySingletonHolder<NewsManager, NewsManager>.Instance.TimeSinceLastRead);
        }

        private void OnProcessNews(INewsItem[] newsItems, int amountUnread, bool receivedWhilePlaying, double secondsSinceLastReadNews)
        {
            // Adds the unread amount to the current news count rather than replacing it. A counter
            // at 2 with 3 unread becomes 5.
            OnNewsAmountChanged(amountUnread + NewsCount);
        }
        #endregion

        private void UpdateTotalNotificationsCount()
        {
            // Each term is that counter's stored count. News 2, shop 1, daily 3, islands 0,
            // pirates 1 and video 0 give a total of 7.
            int totalCount = NewsCount + ShopAvailableItemsCount + DailyBonusCoinsCount + MyIslandsAvailableActions + MyPiratesNotificationsCount + FreeChestVideoNotificationCount;
            _totalNotificationCounter.SetNotificationsCount(totalCount);
        }
    }
}
