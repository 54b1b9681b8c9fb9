/*
 * Copies a tournament's sprites from an assets package into a flat data object keyed by the
 * tournament id, and checks whether the set is complete.
 */
using PirateKings.Game.Tournaments;
using UnityEngine;


namespace PirateKings.Framework.DataTypes
{
    public class TournamentVisualData
    {
        public string Id;
        public Sprite PointsSmallSprite;
        public Sprite PointsBigSprite;
        public Sprite CounterBackground;
        public Sprite CounterTimerBackground;
        public Sprite UpperBar;
        public Sprite LowerBar;
        public Sprite InfoIcon;
        public Sprite CounterDefaultSprite;
        public Sprite LeaderboardPointsNoColorSprite;

        /// <summary>
        /// Only the sprite references are copied into fields, so replacing a sprite on the package
        /// later is not reflected here.
        /// </summary>
        public TournamentVisualData(string id, TournamentAssetsPackage package)
        {
            Id = id;
            PointsSmallSprite = package.PointsSmallSprite;
            PointsBigSprite = package.PointsBigSprite;
            CounterBackground = package.CounterBackground;
            CounterTimerBackground = package.CounterTimerBackground;
            UpperBar = package.UpperBar;
            LowerBar = package.LowerBar;
            // The package's tournament info icon fills InfoIcon.
            InfoIcon = package.TournamentInfoIcon;
            CounterDefaultSprite = package.CounterDefaultSprite;
            LeaderboardPointsNoColorSprite = package.LeaderboardPointsNoColorSprite;
        }

        public bool IsValid()
        {
            // CounterDefaultSprite is not checked, so data without it still counts as valid; every
            // other sprite and a non-empty id are required.
            return !string.IsNullOrEmpty(Id) && 
                   PointsSmallSprite != null &&
                   PointsBigSprite != null &&
                   CounterBackground != null &&
                   CounterTimerBackground != null &&
                   UpperBar != null &&
                   LowerBar != null &&
                   InfoIcon != null &&
                   LeaderboardPointsNoColorSprite != null;
        }
    }
}
