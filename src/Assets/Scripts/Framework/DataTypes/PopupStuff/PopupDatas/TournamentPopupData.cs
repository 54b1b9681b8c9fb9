/*
 * Popup data that holds a TournamentPopupTrigger and TournamentVisualData, both set once at
 * construction and read-only afterwards.
 */
using PirateKings.Framework.DataTypes.Tournaments;

namespace PirateKings.Framework.DataTypes
{
    public class TournamentPopupData: PopupData
    {
        public TournamentPopupTrigger Trigger { get; private set; }
        public TournamentVisualData VisualData { get; private set; }

        public TournamentPopupData(TournamentPopupTrigger trigger, TournamentVisualData visualData)
        {
            Trigger = trigger;
            VisualData = visualData;
        }
    }
}
