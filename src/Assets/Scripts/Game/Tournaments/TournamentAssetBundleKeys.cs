/*
 * Names the tournament bundle assets. Lookups use the values, which in places differ from the
 * constant names, such as timer_bg and info_button, so search by value when tracing an asset.
 */
namespace PirateKings.Game.Tournaments
{
    public static class TournamentAssetBundleKeys
    {
        public const string POINTS_SMALL_ASSET_NAME = "points_small";
        public const string POINTS_BIG_ASSET_NAME = "points_big";
        public const string COUNTER_BG_ASSET_NAME = "counter_bg";
        public const string COUNTER_TIMER_BG_ASSET_NAME = "timer_bg";
        public const string UPPER_BAR_ASSET_NAME = "upper_bar";
        public const string LOWER_BAR_ASSET_NAME = "lower_bar";
        public const string COUNTER_DEFAULT_ASSET_NAME = "counter_default";
        public const string POINTS_NO_COLOR_ASSET_NAME = "points_no_color";
        public const string INFO_ICON_ASSET_NAME = "info_button";
    }
}
