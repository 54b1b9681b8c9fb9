/*
 * Holds the display data for one tournament leaderboard row. The constructor copies the position
 * data and rank from the leaderboard player data and takes the icons from optional visual data,
 * while the tier, prize tier and current-player flag are set afterwards. A nested comparer orders
 * rows by score.
 */
using System.Collections.Generic;

using UnityEngine;

using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentViewData
    {
        public TournamentViewData(TournamentLeaderboardPlayerData leaderboardPlayerData, DataTypes.TournamentVisualData visualData)
        {
            LeaderboardPositionData = leaderboardPlayerData.PositionData;
            PlayerRank = leaderboardPlayerData.PlayerPosition;
            // When visualData is null, both icon sprites stay null.
            if (visualData != null)
            {
                PointsIconSprite = visualData.LeaderboardPointsNoColorSprite;
                PointsIconCurrentPlayerSprite = visualData.PointsSmallSprite;
            }
        }

        public TournamentLeaderboardPosition LeaderboardPositionData { get; private set; }
        public int PlayerRank { get; set; }
        public int PlayerTierId { get; set; }
        public TournamentPrizeTierViewData PrizeTierViewData { get; set; }
        public bool IsCurrentPlayer { get; set; }
        public Sprite PointsIconSprite { get; set; }
        public Sprite PointsIconCurrentPlayerSprite { get; set; }

        public class TournamentViewDataComparer : IComparer<TournamentViewData>
        {
            public int Compare(TournamentViewData left, TournamentViewData right)
            {
                if (ReferenceEquals(left, right))
                {
                    return 0;
                }

                // A null row sorts after any non-null row: Compare(null, x) returns 1 and
                // Compare(x, null) returns -1.
                if (left == null)
                {
                    return 1;
                }

                if (right == null)
                {
                    return -1;
                }

                // Scores sort ascending. For scores 30 and 10 this returns 1, so 10 comes first,
                // and a highest-first list needs the result reversed. Equal scores return 0, so an
                // unstable sort such as List.Sort may reorder tied rows.
                if (left.LeaderboardPositionData.Score > right.LeaderboardPositionData.Score)
                {
                    return 1;
                }

                if (left.LeaderboardPositionData.Score < right.LeaderboardPositionData.Score)
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}
