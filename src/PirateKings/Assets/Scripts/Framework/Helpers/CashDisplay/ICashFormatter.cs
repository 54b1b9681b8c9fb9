namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    public interface ICashFormatter
    {
        string GetText(long number);
    }
}
