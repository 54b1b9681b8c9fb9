/*
 * Keeps the client-side view of gifts. It fetches the player's received gifts from the server and
 * caches them by id, builds a friend list flagged by who has already been sent a gift, sends
 * gifts, and forwards claims through a signal. SendGift updates the friend list that GetAllFriends
 * builds and stores, so that list should be built before sending. After injection, a subscription
 * copies a gift data manager's new-gifts flag into HasNewGifts until Dispose ends it.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Friends;
using PirateKings.Web_Service.ServerObjects.Responses;
using UniRx;
using Web_Service.ServerObjects.DataObjects;

#endregion

namespace PirateKings.Managers.Gifting
{
    public class GiftingManager : IGiftingManager, IDisposable
    {
        /// <summary>
        /// Holds the last list returned by CreateFriendsList. SendGift changes flags on these same
        /// objects, so any caller holding the list sees the change.
        /// </summary>
        private IList<GiftFriend> _giftFriends;
        private IDisposable _hasNewGiftsDisposable;

        /// <summary>
        /// Key is GiftId and Value is GiftData
        /// </summary>
        private IDictionary<string, GiftData> _giftIdToGiftDic = new Dictionary<string, GiftData>();

        public GiftingManager()
        {
            HasNewGifts = new ReactiveProperty<bool>(false);
        }

        [Inject]
        public GiftDataManager GiftDataManager { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public ClaimGiftSignal ClaimSignal { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEvents { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        public ReactiveProperty<bool> HasNewGifts { get; private set; }

        public bool HasUnclaimedGifts
        {
            get
            {
                // Reads only the cache that GetUserGifts fills, so it is false before the first
                // valid fetch.
                int giftsCount = _giftIdToGiftDic.Values.Count(gift => !gift.IsClaimed);
                return giftsCount > 0;
            }
        }

        [PostConstruct]
        public void OnPostConstuct()
        {
            _hasNewGiftsDisposable = JellyServiceLocator.GiftDataManager.HasNewGifts.Subscribe(OnHasNewGifts);
        }

        private void OnHasNewGifts(bool hasNewGifts)
        {
            HasNewGifts.Value = hasNewGifts;
        }

        private IList<GiftFriend> CreateFriendsList()
        {
            GetGiftDataResponse getGiftDataResponse = GiftDataManager.GetGiftDataResponse;

            // Without gift data, no sent-to state is known. An empty list is returned and the
            // stored list is left as it was.
            if (getGiftDataResponse == null)
            {
                return new List<GiftFriend>();
            }

            ICollection<SimplePlayer> allFriends = FriendsManager.Friends;
            List<GiftPlayer> alreadySentPlayers = getGiftDataResponse.AlreadySentGiftTo;

            _giftFriends = new List<GiftFriend>(allFriends.Count);
            foreach (SimplePlayer friend in allFriends)
            {
                bool isFriendAlreadySentTo = false;
                foreach (GiftPlayer alreadySentPlayer in alreadySentPlayers)
                {
                    // Each friend is checked against every sent entry, ignoring case, so a key
                    // "AbC" matches a PlayerId "abc".
                    if (friend.SecretKey.Equals(alreadySentPlayer.PlayerId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isFriendAlreadySentTo = true;
                        break;
                    }
                }

                _giftFriends.Add(new GiftFriend(friend, isFriendAlreadySentTo));
            }

            return _giftFriends;
        }

        public void SendGift(string giftId, IList<string> friendSecretKeys)
        {
            List<GiftPlayer> friends = new List<GiftPlayer>();
            foreach (string friendSecretKey in friendSecretKeys)
            {
                friends.Add(new GiftPlayer
                {
                    PlayerId = friendSecretKey
                });
            }

            // Flags are set before the request is made and are not reverted, whatever the
            // response.
            foreach (string friendSecretKey in friendSecretKeys)
            {
                foreach (GiftFriend giftFriend in _giftFriends)
                {
                    if (friendSecretKey.Equals(giftFriend.SecretKey, StringComparison.InvariantCultureIgnoreCase))
                    {
                        giftFriend.IsAlreadySentTo = true;
                    }
                }
            }

            // The response only goes to analytics, and the local flags do not depend on it.
            CkmClient.SendGiftBox(giftId, friends,
                response => { AnalyticsManager.LogGiftsSent(response, giftId); });
        }

        public void ClaimGift(string giftId)
        {
            ClaimSignal.Dispatch(giftId);
        }

        public bool TryGetGiftData(string giftId, out GiftData gift)
        {
            return _giftIdToGiftDic.TryGetValue(giftId, out gift);
        }

        public void GetUserGifts(Action<List<GiftData>> callback)
        {
            CkmClient.GetGifts(response =>
            {
                if (response.IsValid)
                {
                    CreateCachedGiftsDictionary(response.Gifts);
                    callback.SafeInvoke(response.Gifts);
                }
                else
                {
                    // An invalid response gives the callback an empty list but keeps the previous
                    // cache.
                    callback.SafeInvoke(new List<GiftData>());
                }
            });
        }

        private void CreateCachedGiftsDictionary(List<GiftData> gifts)
        {
            // The cache is replaced, not merged. If two gifts share an id, the later one wins.
            _giftIdToGiftDic = new Dictionary<string, GiftData>();
            if (gifts.IsNullOrEmpty())
            {
                return;
            }

            foreach (GiftData gift in gifts)
            {
                _giftIdToGiftDic[gift.GiftId] = gift;
            }
        }

        public IList<GiftFriend> GetAllFriends()
        {
            IList<GiftFriend> giftFriends = CreateFriendsList();
            return giftFriends;
        }

        public List<GiftBoxData> GetGiftBoxes()
        {
            if (GiftDataManager.GetGiftDataResponse == null)
            {
                // Starts a fetch and returns null, so callers must ask again once the data has
                // arrived.
                GiftDataManager.GetGiftData(null);
                return null;
            }

            return GiftDataManager.GetGiftDataResponse.GiftBoxes;
        }

        public void Dispose()
        {
            // Ends the subscription made in OnPostConstuct.
            _hasNewGiftsDisposable.Dispose();
        }
    }
}
