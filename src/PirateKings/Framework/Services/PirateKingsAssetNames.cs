namespace PirateKings.Framework.Services
{
    public static class PirateKingsAssetNames
    {
        public const string TRACE_LOG_CATEGORY = "Main";
    }
}
