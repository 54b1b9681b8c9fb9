using System;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.DataTypes;

public class WheelSegmentEconomy
{
    public int SlotId { get; private set; }
    public WheelEconomyType EconomyType { get; private set; }
    public long Parameter1 { get; private set; }
    public string LabelText { get; private set; }

    public WheelSegmentEconomy(WheelEconomyDataSlot slot)
    {
        SlotId = slot.Id;
        EconomyType = (WheelEconomyType)Enum.Parse(typeof(WheelEconomyType), slot.Type, true);
        Parameter1 = slot.Val;
        LabelText = GetLabelTextForEconomyType(EconomyType, Parameter1);
    }

    public static string GetLabelTextForEconomyType(WheelEconomyType economyType, long parameter)
    {
        switch (economyType)
        {
            case WheelEconomyType.Cash:
            case WheelEconomyType.CashShield:
            case WheelEconomyType.Golden:
                return parameter.GetStringForAmountKM();
            default:
                return economyType.ToString().ToUpperInvariant();
        }
    }

    public override string ToString()
    {
        return string.Format("{0} {1} ({2})", EconomyType, Parameter1, SlotId);
    }
}
