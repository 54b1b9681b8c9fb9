/*
 * Analytics event Game_Conflict recording which conflict choice was made, stored as the enum name
 * string, for example StartNewGame.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class GameConflictEvent : AbstractCloudAnalyticsEvent
    {
        public GameConflictEvent(GameConflictType gameConflictType)
            : base("Game_Conflict")
        {
            AddProperty("ConflictType", gameConflictType.ToString());
        }

        public enum GameConflictType
        {
            ContinueSavedGame,
            StartNewGame
        }
    }
}
