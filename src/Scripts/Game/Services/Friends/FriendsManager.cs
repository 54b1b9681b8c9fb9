/*
 * Keeps the player's friends and friend requests in memory, keyed by secret key, and syncs them
 * with the server through CKMClient. LoadFriends sends the cached timestamp with its request.
 * OnFriendsDataReceived then fills the dictionary from the response, falls back to the SaveManager
 * cache, or retries with a growing delay while the server reports InTransaction. Removing or
 * approving a friend updates the dictionary at once and rewrites the cache. Every server response
 * also updates HasNewFriendRequests through HandleGenericResponse, which is subscribed after
 * injection and unsubscribed in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.Services;
using UniRx;
using UnityEngine;
using MideRel.Extensions;

namespace PirateKings.Managers.Friends
{
    public class FriendsManager : IFriendsManager, IDisposable
    {
        /// <summary>
        /// Friends keyed by SecretKey. Friends and FriendsCount read its values directly.
        /// </summary>
        private Dictionary<string, SimplePlayer> _friendsDictionary;
        /// <summary>
        /// Requests keyed by the sender's secret key. The dictionary is rebuilt from scratch on
        /// each valid GetFriendRequests response.
        /// </summary>
        private Dictionary<string, FriendRequest> _friendRequestDictionary;

        /// <summary>
        /// Timestamp sent with GetFriends and saved with the cache. It is 0 when there is no cache.
        /// </summary>
        private long _friendsDataTimestamp;

        /// <summary>
        /// Seconds to wait before the next GetFriends retry while the server reports InTransaction.
        /// It is reset to 0 after OK, Error or Up2Date.
        /// </summary>
        private int _retryCounter;

        #region injection properties

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        #endregion

        public FriendsManager()
        {
            // Created here so HasNewFriendRequests is non-null before any server response arrives.
            HasNewFriendRequests = new BoolReactiveProperty(false);
            _friendRequestDictionary = new Dictionary<string, FriendRequest>();
            _friendsDictionary = new Dictionary<string, SimplePlayer>();
        }

        [PostConstruct]
        public void OnPostConstuct()
        {
            // Removing the handler before adding it keeps a single subscription even if this runs
            // more than once.
            CkmClient.OnServerResponse -= HandleGenericResponse;
            CkmClient.OnServerResponse += HandleGenericResponse;
        }

        public void LoadFriends()
        {
            // After this reset, lookups find nothing until the server reply or the cache fallback
            // fills the dictionary again.
            _friendsDataTimestamp = 0;
            _friendsDictionary.Clear();

            var friendsCollection = SaveManager.FriendsCollection;
            if (friendsCollection != null)
                _friendsDataTimestamp = friendsCollection.TimeStamp;

            CkmClient.GetFriends(_friendsDataTimestamp, OnFriendsDataReceived);
        }

        public string ShareCode
        {
            get { return LoginResponseContainer.LoginResponse.ShortCode; }
        }
        public ReactiveProperty<bool> HasNewFriendRequests { get; private set; }

        public SimplePlayer GetFriendBySecretKey(string secretKey)
        {
            SimplePlayer result;
            _friendsDictionary.TryGetValue(secretKey, out result);
            return result;
        }

        public void SendFriendRequest(SimplePlayer invitedPlayer)
        {
            CkmClient.SendFriendRequest(invitedPlayer.SecretKey);
        }

        public void GetPlayerByCode(string code, Action<SimplePlayer> callback)
        {
            // An invalid response gives the callback null instead of a player.
            CkmClient.GetPlayerByCode(code, response => callback.SafeInvoke(response.IsValid ? response.InvitedPlayer : null));
        }

        public void RemoveFriend(string secretKey)
        {
            AnalyticsManager.RemovedMatieSecretkey = secretKey;
            // The friend is removed locally and the cache is saved right away, without waiting for
            // the reply. The reply only drives analytics.
            CkmClient.RemoveFriend(secretKey, response =>
                                                  {
                                                      if (response.IsValid)
                                                          AnalyticsManager.LogMateyRemoved();
                                                  });
            _friendsDictionary.Remove(secretKey);
            SaveFriendsToCache();
        }

        public void DeclineFriendRequest(string secretKey, Action<bool> callback)
        {
            AnalyticsManager.DeclinedMatieSecretKey = secretKey;
            CkmClient.DeclineFriendRequest(secretKey, response =>
                                                      {
                                                          if (response.IsValid)
                                                              AnalyticsManager.LogMatiesDeclined();
                                                          // The callback receives whether the server accepted
                                                          // the decline; no local state changes.
                                                          callback.SafeInvoke(response.IsValid);
                                                      });
        }

        public void ApproveFriendRequest(SimplePlayer player, Action<bool> callback)
        {
            AnalyticsManager.ApprovedMatieSecretKey = player.SecretKey;

            CkmClient.ApproveFriendRequest(player.SecretKey, response =>
                                                                {
                                                                    if(response.IsValid)
                                                                        AnalyticsManager.LogMatiesApproved();
                                                                    callback.SafeInvoke(response.IsValid);
                                                                });
            // The friend is added before the server replies. Dictionary.Add throws if that secret
            // key is already present.
            _friendsDictionary.Add(player.SecretKey, player);
            SaveFriendsToCache();
        }

        public void GetFriendRequests(Action<ICollection<FriendRequest>> callback)
        {
            CkmClient.GetFriendRequests(response =>
                                        {
                                            if (response.IsValid)
                                            {
                                                SetFriendRequests(callback, response);
                                            }
                                            else
                                            {
                                                // An invalid response gives the callback an empty
                                                // list rather than null.
                                                callback.SafeInvoke(new List<FriendRequest>());
                                            }

                                        });
        }

        public void GetShareLink(Action<string> callback)
        {
            CkmClient.GetPlayerShareLink(PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPlayerShareLinkRequest.ShareLinkType.FriendInvite
                , response =>
                      {
                          if (response.IsValid)
                          {
                              callback.SafeInvoke(response.ShareUrl);
                          }
                          else
                          {
                              // The callback receives null when the server does not return a valid
                              // share link.
                              callback.SafeInvoke(null);
                          }
                      });
        }

        #region private methods

        private void SetFriendRequests(Action<ICollection<FriendRequest>> callback, Web_Service.ServerObjects.Responses.GetFriendRequestsResponse response)
        {
            _friendRequestDictionary.Clear();
            foreach (var friendRequest in response.FriendRequests)
            {
                // Add throws if two requests in one response share a sender key.
                _friendRequestDictionary.Add(friendRequest.Friend.SecretKey, friendRequest);
            }
            callback.SafeInvoke(response.FriendRequests);
        }

        private void OnFriendsDataReceived(GetFriendsResponse response)
        {
            Debugger.Log("Friends data response status: " + response.Status);

            switch (response.Status)
            {
                case GetFriendsResponse.StatusType.OK:
                    // On OK, the server's timestamp and list replace the local ones and are saved
                    // to the cache.
                    _friendsDataTimestamp = response.LastTimeStamp;
                    SetFriendsData(response.Friends);
                    SaveFriendsToCache();
                    _retryCounter = 0;
                    break;
                case GetFriendsResponse.StatusType.Error:
                case GetFriendsResponse.StatusType.Up2Date:
                    // Error and Up2Date both load the cached list. On Error the previous timestamp
                    // is kept, so the next request sends it again.
                    TrySetFriendsDataFromCache();
                    _retryCounter = 0;
                    break;
                case GetFriendsResponse.StatusType.InTransaction:
                    // The retry delay grows by one second per attempt: 0 seconds first, then 1,
                    // then 2, until a status other than InTransaction resets the counter.
                    CoroutineService.StartCoroutine(RetryGetFriends());
                    break;
                default:
                    // Any status value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void HandleGenericResponse(BaseServerResponse response)
        {
            // A response without player state leaves the flag unchanged.
            if (response.PlayerState != null)
                HasNewFriendRequests.Value = response.PlayerState.HasNewFriendRequest;
        }

        private void TrySetFriendsDataFromCache()
        {
            var friendsCollection = SaveManager.FriendsCollection;
            if (friendsCollection != null)
                SetFriendsData(friendsCollection.Friends);
        }

        private IEnumerator RetryGetFriends()
        {
            yield return new WaitForSeconds(_retryCounter);
            _retryCounter++;
            // The retry reuses the same timestamp and handler, so another InTransaction reply
            // schedules a further retry.
            CkmClient.GetFriends(_friendsDataTimestamp, OnFriendsDataReceived);
        }

        private void SetFriendsData(ICollection<SimplePlayer> friends)
        {
            _friendsDictionary.Clear();
            foreach (var friend in friends)
            {
                // Add throws if the list holds the same secret key twice.
                _friendsDictionary.Add(friend.SecretKey, friend);
            }
            AnalyticsManager.LogFriendsData();
        }

        private void SaveFriendsToCache()
        {
            // Copies the current values into an array with the current timestamp. RemoveFriend and
            // ApproveFriendRequest therefore save the local timestamp, not a new server one.
            var friendsCollection = new FriendsCollection {Friends = Friends.ToArray(), TimeStamp = _friendsDataTimestamp};
            SaveManager.FriendsCollection = friendsCollection;
        }
        #endregion

        public ICollection<SimplePlayer> Friends
        {
            // Returns the dictionary's live value collection, so it reflects later adds and
            // removes.
            get { return _friendsDictionary.Values; }
        }

        public int FriendsCount
        {
            get
            {
                return _friendsDictionary.Values.Count;
            }
        }

        public void Dispose()
        {
            // Stops HasNewFriendRequests from changing on later server responses.
            CkmClient.OnServerResponse -= HandleGenericResponse;
        }
    }
}
