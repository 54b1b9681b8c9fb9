/*
 * Popup data that carries a Statistics object, set once at construction.
 */
namespace PirateKings.Framework.DataTypes
{
    public class GameStatisticsData : PopupData
    {
        public Statistics GameStatistics { get; private set; }

        public GameStatisticsData(Statistics gameStatistics)
        {
            GameStatistics = gameStatistics;
        }
    }
}
