namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    public enum CashFormatType
    {
        Max4Digits,
        MillionsOnly
    }
}
