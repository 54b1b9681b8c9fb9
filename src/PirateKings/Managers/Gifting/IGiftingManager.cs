using System;
using System.Collections.Generic;
using UniRx;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Managers.Gifting
{
    public interface IGiftingManager : IDisposable
    {
        ReactiveProperty<bool> HasNewGifts { get; }

        bool HasUnclaimedGifts { get; }

        void SendGift(string giftId, IList<string> friendSecretKeys);

        void ClaimGift(string giftId);

        bool TryGetGiftData(string giftId, out GiftData gift);

        void GetUserGifts(Action<List<GiftData>> callback);

        IList<GiftFriend> GetAllFriends();

        List<GiftBoxData> GetGiftBoxes();
    }
}
