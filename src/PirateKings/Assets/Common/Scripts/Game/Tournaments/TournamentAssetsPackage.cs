/*
 * Holds the sprites for tournament visuals that come from a downloadable bundle, each property
 * tagged with a bundle member name. TournamentBundleLoader gets an instance of this type from its
 * DLC manager and passes it to TournamentVisualData.
 */
using UnityEngine;
using MideRel.DownloadableContent.Data;

namespace PirateKings.Game.Tournaments
{
    public class TournamentAssetsPackage : AbstractBundlePackage
    {
        /// <summary>
        /// The tag strings are independent of the property names; for example
        /// CounterTimerBackground is tied to "timer_bg", and renaming a property leaves its tag
        /// unchanged.
        /// </summary>
        [BundleMember("points_small")] public Sprite PointsSmallSprite { get; set; }
        [BundleMember("points_big")] public Sprite PointsBigSprite { get; set; }
        [BundleMember("counter_bg")] public Sprite CounterBackground { get; set; }
        [BundleMember("timer_bg")] public Sprite CounterTimerBackground { get; set; }
        [BundleMember("upper_bar")] public Sprite UpperBar { get; set; }
        [BundleMember("lower_bar")] public Sprite LowerBar { get; set; }
        [BundleMember("counter_default")] public Sprite CounterDefaultSprite { get; set; }
        [BundleMember("points_no_color")] public Sprite LeaderboardPointsNoColorSprite { get; set; }
        [BundleMember("info_button")] public Sprite TournamentInfoIcon { get; set; }
    }
}
