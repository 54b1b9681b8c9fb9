namespace PirateKings.Framework.Helpers
{
    public interface IPirateKingsConfigurationManager
    {
        string ConfigurationName { get; }
        bool IsProduction { get; }
        bool IsDevelopment { get; }
        string PreloginDataAddress { get; }
        string AvatarBundlesAddress { get; }
        string IslandBundlesAddress { get; }
        string DecalsBundlesAddress { get; }
        string TournamentBundlesAddress { get; }
        string PirateKingsServerAddress { get; }
        string FacebookItemUrl { get; }
        string OpenGraphServerBaseAddress { get; }
        string OpenGraphNamespace { get; }
        string CloudAnalyticsAddress { get; }
        string BuildGameVersionFormatted { get; }
        int BuildGameVersionNumeric { get; }
        string BuildGameVersion { get; }
        string BuildBundleId { get; }
        int BuildBundleVersionCode { get; }
        string AndroidPublicKey { get; }
    }
}
