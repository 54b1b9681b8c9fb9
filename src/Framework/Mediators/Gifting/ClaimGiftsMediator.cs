/*
 * Runs the claim-gifts screen. On enable it shows the player's cash, spins, slot coins and
 * shields, loads the user's gifts asynchronously, and adds one gift item per frame before
 * switching the view to list mode. When the gifting bus reports a claimed gift, each cash, spins
 * and slot-coin amount is queued per resource and played one status-bar animation at a time, with
 * each animation's end starting the next. Shields are shown immediately and added to the game
 * manager's count, capped at three. Closing through the top bar's ribbon button marks the screen
 * closed, clears the queues, and closes both the view and the top bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using PirateKings.Framework.DataTypes.Store;
using GiftStatus = Web_Service.ServerObjects.DataObjects.GiftData.GiftStatusType;

using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Mediators.Gifting
{
    public class ClaimGiftsMediator : Mediator
    {
        /// <summary>
        /// Cap applied to GameManager.Shields when a claimed shield would push the count past it.
        /// </summary>
        private const int MAX_SHIELDS = 3;
        /// <summary>
        /// Pending claimed amounts per resource, played in arrival order. Each queue is cleared on
        /// close, disable and remove.
        /// </summary>
        Queue<int> _claimCashAnimationQueue = new Queue<int>();
        Queue<int> _claimSpinsAnimationQueue = new Queue<int>();
        Queue<int> _claimDailyCoinsQueue = new Queue<int>();

        [Inject]
        public PirateKingsFacebook FacebookManager { get; set; }

        [Inject]
        public Game.Events.IGiftingEventBus GiftingEvents { get; set; }

        [Inject]
        public Assets.Scripts.GUI.TopWoodBar.ITopWoodBar TopWoodBar { get; set; }


        [Inject]
        public Views.Gifting.ClaimGiftsView View { get; set; }

        [Inject]
        public Managers.Gifting.IGiftingManager GiftingManager { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public SlotMachine SlotMachine { get; set; }

        [Inject]
        public Services.ICoroutineService CoroutineService { get; set; }

        [Inject]
        public GameManager GameManager { get; set; }

        [Inject]
        public Managers.Friends.IFriendsManager FriendsManager { get; set; }

        /// <summary>
        /// Set when the ribbon button closes the screen and reset on enable. While it is set, claim
        /// events and queued animations are ignored.
        /// </summary>
        private bool _isClosed;

        public ClaimGiftsMediator()
        {
        }

        public override void OnRegister()
        {
			base.OnRegister();
			// Gifting events are also subscribed in OnEnabled. The remove-then-add in
			// SubscribeToGiftingEvents keeps a single handler, and OnDisabled detaches it while
			// the screen is disabled.
			SubscribeToGiftingEvents();
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            _isClosed = false;
            SetInitialState();
            SubscribeTopBarToEvents();
            SubscribeToGiftingEvents();
            SubscribeToViewEvents();
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            // Pending animations and the view's gift data are discarded, so a later enable starts
            // from a fresh load.
            ClearAnimationQueues();
            View.ClearGiftData();

            UnsubscribeFromGiftingEvents();
            UnsubscribeFromTopBarEvents();
            UnsubscribeFromViewEvents();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            ClearAnimationQueues();
            UnsubscribeFromGiftingEvents();
        }

        private void SubscribeTopBarToEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnCloseClaimGiftsViewRequested;
            TopWoodBar.RibbonButtonClicked += OnCloseClaimGiftsViewRequested;

            TopWoodBar.WoodbarButtonClicked -= OnWoodbarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += OnWoodbarButtonClicked;
        }

        private void OnWoodbarButtonClicked(int buttonIndex)
        {
            // Index 1 is treated as the gifting button. Clicking any other wood bar button stops
            // the status bar's running animation at once.
            bool isGiftingButton = buttonIndex == 1;
            if (!isGiftingButton)
                View.PlayerStatusStatusBar.ImmediateStop();
        }

        private void UnsubscribeFromTopBarEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnCloseClaimGiftsViewRequested;
            TopWoodBar.WoodbarButtonClicked -= OnWoodbarButtonClicked;
        }

        private void SubscribeToGiftingEvents()
        {
            GiftingEvents.GiftClaimed -= OnGiftClaimed;
            GiftingEvents.GiftClaimed += OnGiftClaimed;

            GiftingEvents.AttempToClaimForthShield -= OnAttemptToClaimForthShield;
            GiftingEvents.AttempToClaimForthShield += OnAttemptToClaimForthShield;
        }

        private void UnsubscribeFromGiftingEvents()
        {
            GiftingEvents.GiftClaimed -= OnGiftClaimed;
            GiftingEvents.AttempToClaimForthShield -= OnAttemptToClaimForthShield;
        }

        private void SubscribeToViewEvents()
        {
            View.PlayerStatusStatusBar.ClaimAnimationEnded -= OnClaimAnimationEnded;
            View.PlayerStatusStatusBar.ClaimAnimationEnded += OnClaimAnimationEnded;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.PlayerStatusStatusBar.ClaimAnimationEnded -= OnClaimAnimationEnded;
        }

        private void OnCloseClaimGiftsViewRequested()
        {
            // Queues are cleared and _isClosed is set before closing, so animation-end callbacks
            // fired during the close play nothing further.
            ClearAnimationQueues();
            _isClosed = true;
            View.Close();
            // TopWoodBar.Close is run as a coroutine through the coroutine service.
            CoroutineService.StartCoroutine(TopWoodBar.Close());
            AnalyticsManager.LogGiftScreenClose();
        }

        private void ClearAnimationQueues()
        {
            _claimCashAnimationQueue.Clear();
            _claimSpinsAnimationQueue.Clear();
            _claimDailyCoinsQueue.Clear();
        }

        private void OnAttemptToClaimForthShield()
        {
            View.PlayerStatusStatusBar.PlayImpossibleToClaimShieldAnimation();
        }

        private void OnGiftClaimed(GiftData claimedGift, bool success)
        {
            if (_isClosed)
                return;

            if (claimedGift == null)
                return;

            // A gift may carry several valuables. Each is routed by type, and types other than
            // these four are ignored.
            foreach (ValuablesAmountData valuablesAmount in claimedGift.Valuables)
            {
                int amount = valuablesAmount.Amount;
                switch (valuablesAmount.Valuable)
                {
                    case GiftValuableType.Cash:
                        OnCashGiftClaimed(amount);
                        break;
                    case GiftValuableType.Spins:
                        OnSpinsGiftCaimed(amount);
                        break;
                    case GiftValuableType.SlotCoin:
                        OnDailyCoinClaimed(amount);
                        break;
                    case GiftValuableType.Shield:
                        OnShieldClaimed(amount);
                        break;
                }
            }
        }

        /// <summary>
        /// Called by the status bar when one claim animation finishes, and starts the next queued
        /// amount for the same resource. Shields have no case because they are not queued.
        /// </summary>
        private void OnClaimAnimationEnded(PlayerResourceType gift)
        {
            switch (gift)
            {
                case PlayerResourceType.Cash:
                    PlayNextClaimCashAnimation();
                    break;

                case PlayerResourceType.Spins:
                    PlayNexClaimSpinsAnimation();
                    break;

                case PlayerResourceType.SlotMachineCoin:
                    PlayNextClaimDailyCoinAnimation();
                    break;
            }
        }

        private void OnCashGiftClaimed(int claimedAmount)
        {
            _claimCashAnimationQueue.Enqueue(claimedAmount);
            // The amount plays at once only when no cash animation is running; otherwise it waits
            // until OnClaimAnimationEnded dequeues it. Example: if claims of 100 and then 50
            // arrive together, 100 plays first, and 50 starts when the 100 animation ends.
            if (!View.PlayerStatusStatusBar.IsPlayingCashAnimation)
                PlayNextClaimCashAnimation();
        }

        private void PlayNextClaimCashAnimation()
        {
            if (_isClosed)
                return;

            // An empty queue ends the chain until the next claim arrives.
            if (_claimCashAnimationQueue.Count > 0)
            {
                int nextClaimAmount = _claimCashAnimationQueue.Dequeue();
                View.PlayerStatusStatusBar.PlayCashClaimed(nextClaimAmount);
            }
        }

        private void OnSpinsGiftCaimed(int claimedAmount)
        {
            // Same queueing as cash, with its own queue and playing flag.
            _claimSpinsAnimationQueue.Enqueue(claimedAmount);
            if (!View.PlayerStatusStatusBar.IsPlayingSpinsAanimation)
                PlayNexClaimSpinsAnimation();
        }

        private void PlayNexClaimSpinsAnimation()
        {
            if (_isClosed)
                return;

            if (_claimSpinsAnimationQueue.Count > 0)
            {
                int nextClaimAmount = _claimSpinsAnimationQueue.Dequeue();
                View.PlayerStatusStatusBar.PlaySpinsClaimed(nextClaimAmount);
            }
        }

        private void OnDailyCoinClaimed(int claimedAmount)
        {
            // Same queueing as cash, for slot-machine coins.
            _claimDailyCoinsQueue.Enqueue(claimedAmount);
            if (!View.PlayerStatusStatusBar.IsPlayingDailyCoinAnimation)
                PlayNextClaimDailyCoinAnimation();
        }

        private void PlayNextClaimDailyCoinAnimation()
        {
            if (_isClosed)
                return;

            if (_claimDailyCoinsQueue.Count > 0)
            {
                int nextClaimAmount = _claimDailyCoinsQueue.Dequeue();
                View.PlayerStatusStatusBar.PlayDailyCoinClaimed(nextClaimAmount);
            }
        }

        private void OnShieldClaimed(int claimedAmount)
        {
            // The shield count is updated in the callback passed to ShowShieldClaimed, not
            // immediately.
            View.PlayerStatusStatusBar.ShowShieldClaimed(claimedAmount, () =>
            {
                // Example: with 2 shields, claiming 1 gives 3. Claiming 2 would give 4, which
                // exceeds the cap, so the count is set to 3.
                bool newShieldsCountNotExceeded = (claimedAmount + GameManager.Shields) <= MAX_SHIELDS;
                if (newShieldsCountNotExceeded)
                    GameManager.Shields += claimedAmount;
                else
                    GameManager.Shields = MAX_SHIELDS;
            });
        }

        private void SetInitialState()
        {
            // Shows current resources before the gift request returns, and again in the callback
            // to pick up any change.
            UpdateStatusBarInfo();
            View.SwitchToLoadingGiftsMode();

            GiftingManager.GetUserGifts(gifts =>
            {
                // A null or empty result switches the view to its no-gifts mode without creating
                // any items.
                if (gifts.IsNullOrEmpty())
                {
                    View.SwitchToHasNoGiftsMode();
                }
                else
                {
                    // The list is sorted in place with its default ordering before items are
                    // created.
                    gifts.Sort();
                    CoroutineService.StartCoroutine(InstantiateGiftsItems(gifts, OnGiftsItemsCreated));
                    AnalyticsManager.CountNumberOfNewGifts(gifts);
                }

                UpdateStatusBarInfo();
            });
        }

        /// <summary>
        /// Builds a new list with every New gift first and all others after, keeping their relative
        /// order. Example: gifts A, B, C, D with statuses [other, New, other, New] give [B, D, A,
        /// C].
        /// </summary>
        private List<GiftData> GetSortedNewFirst(List<GiftData> unsortedGifts)
        {
            List<GiftData> retList = new List<GiftData>();
            foreach (GiftData gift in unsortedGifts)
            {
                if (gift.Status == GiftStatus.New)
                    retList.Add(gift);
            }

            foreach (GiftData gift in unsortedGifts)
            {
                if (gift.Status != GiftStatus.New)
                    retList.Add(gift);
            }

            return retList;
        }

        private void OnGiftsItemsCreated()
        {
            View.SwitchToGiftsListMode();
        }

        /// <summary>
        /// Adds one valid gift item per frame by yielding null after each one. Invalid gifts are
        /// logged as errors and skipped without a frame wait. The callback runs once after the
        /// loop, even when every gift was skipped.
        /// </summary>
        private IEnumerator InstantiateGiftsItems(IList<GiftData> giftData, System.Action endCallback)
        {
            foreach (GiftData gift in giftData)
            {
                if (!gift.IsValid)
                {
                    Debugger.Log("Can't display invalid gift for claim: " + gift, Debugger.LogLevelType.Error);
                    continue;
                }

                View.AddGiftItem(gift);
                yield return null;
            }

            endCallback.SafeInvoke();
        }

        private void UpdateStatusBarInfo()
        {
            // Slot-machine coins come from the slot machine, while cash, spins and shields come
            // from the client's latest player image.
            var spinsCoinCount = SlotMachine.CoinCount;
            long cashCount = CkmClient.LatestPlayerImage.Cash;
            int spinsCount = CkmClient.LatestPlayerImage.Spins;
            int shieldsCount = CkmClient.LatestPlayerImage.Shields;

            View.PlayerStatusStatusBar.InitializeStatusBar(cashCount, spinsCount, spinsCoinCount, shieldsCount);
        }
    }
}
