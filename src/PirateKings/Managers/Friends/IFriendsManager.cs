using System;
using System.Collections.Generic;
using UniRx;

namespace PirateKings.Managers.Friends
{
    public interface IFriendsManager
    {
        string ShareCode { get; }

        ReactiveProperty<bool> HasNewFriendRequests { get; }

        ICollection<SimplePlayer> Friends { get; }

        int FriendsCount { get; }

        void LoadFriends();

        SimplePlayer GetFriendBySecretKey(string secretKey);

        void SendFriendRequest(SimplePlayer invitedPlayer);

        void GetPlayerByCode(string code, Action<SimplePlayer> callback);

        void RemoveFriend(string secretKey);

        void DeclineFriendRequest(string secretKey, Action<bool> callback);

        void ApproveFriendRequest(SimplePlayer player, Action<bool> callback);

        void GetFriendRequests(Action<ICollection<FriendRequest>> callback);

        void GetShareLink(Action<string> callback);
    }
}
