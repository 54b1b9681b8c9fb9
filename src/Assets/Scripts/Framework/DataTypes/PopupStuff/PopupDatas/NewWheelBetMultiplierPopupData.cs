/*
 * Popup payload that carries a bet multiplier, fixed at construction and using the base popup
 * defaults.
 */
namespace PirateKings.Framework.DataTypes
{
    public class NewWheelBetMultiplierPopupData : PopupData
    {
        public int Multiplier { get; private set; }

        public NewWheelBetMultiplierPopupData(int multiplier)
        {
            Multiplier = multiplier;
        }
    }
}
