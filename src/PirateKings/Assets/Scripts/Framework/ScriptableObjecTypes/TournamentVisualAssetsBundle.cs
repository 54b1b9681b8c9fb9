/*
 * Groups an id and the sprites for the tournament views (points, counter bar, popup, leaderboard,
 * gifts) in one ScriptableObject asset loaded from Resources. Instance loads it lazily and creates
 * an empty in-memory instance when the asset is missing. IsAllDataSet tells whether every slot is
 * filled, so it is false for such a created instance.
 */
using UnityEngine;

namespace PirateKings.Framework.ScriptableObjectTypes
{
    public class TournamentVisualAssetsBundle : ScriptableObject
    {
        #region constants

        private const string DATA_FILE_PATH = "Assets/Resources/Tournaments/TournamentVisualAssetsBundle.asset";

        private const string DATA_FILE_NAME = "TournamentVisualAssetsBundle.asset";
        private const string DATA_FILE_NAME_NO_EXT = "TournamentVisualAssetsBundle";

        /// <summary>
        /// Path for Resources.Load: relative to a Resources folder and without the .asset
        /// extension.
        /// </summary>
        private const string TARGET_RESOURCE_PATH = "Tournaments/TournamentVisualAssetsBundle";

        private const string DATA_FILE_PARENT_FOLDER = "Assets/Resources";
        private const string DATA_FILE_FOLDER_NAME = "Tournaments";
        private const string DATA_FOLDER = "Assets/Resources/Tournaments";

        #endregion

        #region ./data members

        public string Id;

        /// <summary>
        /// Header attributes only group the following fields under captions in the Unity inspector.
        /// </summary>
        [Header("Basic Assets")]
        public Sprite PointsSmallSprite;
        public Sprite PointsBigSprite;

        [Header("Counter Bar")]
        public Sprite CounterBackground;
        public Sprite CounterTimerBackground;

        [Header("Popup View")]
        public Sprite UpperBar;
        public Sprite LowerBar;
        public Sprite InfoIcon;

        [Header("Leaderboard View")]
        public Sprite CounterDefaultSprite;
        public Sprite LeaderboardPointsNoColorSprite;

        [Header("Gifts View")]
        public Sprite TournamentGiftIcon;

        #endregion

        private static TournamentVisualAssetsBundle _instance;

        /// <summary>
        /// Sets nothing, so a created instance keeps a null Id and null sprites.
        /// </summary>
        public void InitializeDefaults()
        {

        }
        /// <summary>
        /// True only when Id is non-empty and all ten sprite fields are assigned. Sprite checks use
        /// Unity's object comparison, so a destroyed sprite counts as missing.
        /// </summary>
        public bool IsAllDataSet
        {
            get
            {
                return (!string.IsNullOrEmpty(Id) && PointsSmallSprite != null && PointsBigSprite != null &&
                        CounterBackground != null && CounterTimerBackground != null && 
                        UpperBar != null && LowerBar != null && InfoIcon != null &&
                        CounterDefaultSprite != null && LeaderboardPointsNoColorSprite != null && 
                        TournamentGiftIcon != null);
            }
        }

        /// <summary>
        /// Loads the asset once and caches it. If no asset exists at TARGET_RESOURCE_PATH, a new
        /// unsaved instance is created and cached instead.
        /// </summary>
        public static TournamentVisualAssetsBundle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<TournamentVisualAssetsBundle>(TARGET_RESOURCE_PATH);
                    if (_instance == null)
                    {
                        _instance = CreateInstance<TournamentVisualAssetsBundle>();
                        _instance.InitializeDefaults();
                    }
                }
                return _instance;
            }
        }

    }

}
