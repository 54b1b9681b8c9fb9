namespace PirateKings.Framework.Helpers
{
    public static class StringCollection
    {
        public const string RateFormat = "{0}/day";
    }
}
