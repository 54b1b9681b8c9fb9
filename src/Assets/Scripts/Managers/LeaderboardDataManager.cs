/*
 * Caches leaderboard data fetched from the server client and delivers it through callbacks. The
 * first request, or any request with the force flag set, queries the server. Later requests get
 * the cached value with no network call.
 */
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers
{
    public class LeaderboardDataManager
    {
        public LeaderboardData LeaderboardData;

        public LeaderboardDataManager()
        {
        }

        public void GetLeaderboardData(Action<LeaderboardData> callback)
        {
            GetLeaderboardData(callback, false);
        }

        public void GetLeaderboardData(Action<LeaderboardData> callback, bool forceDataUpdate)
        {
            if (LeaderboardData == null || forceDataUpdate)
            {
                JellyServiceLocator.CkmClient.GetLeaderboardData(response =>
                {
                    if (response.IsValid)
                    {
                        LeaderboardData = response;
                        callback.SafeInvoke(response);
                    }
                    else
                    {
                        // An invalid response gives the caller a new empty LeaderboardData and
                        // leaves the cache unchanged. A failed forced refresh therefore keeps any
                        // earlier valid data.
                        callback.SafeInvoke(new LeaderboardData());
                    }
                });
            }
            else
            {
                callback.SafeInvoke(LeaderboardData);
            }
        }
    }
}
