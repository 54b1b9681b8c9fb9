/*
 * Two configurable settings holders, one for keys and app ids and one for server and bundle
 * addresses, each made of plain settable string properties.
 */
using MideRel.Configuration.Interfaces;

namespace PirateKings.Config
{
    public class KeysConfiguration : IConfigurable
    {
        public string AndroidPublicKey { get; set; }

        public string OpenGraphNamespace { get; set; }

        public string GpsAppId { get; set; }
    }

    public class ServersConfiguration : IConfigurable
    {
        public string ServerAddress { get; set; }

        public string FacebookItemUrl { get; set; }
        public string OpenGraphServer { get; set; }

        public string CloudAnalyticsServer { get; set; }

        public string PreloginDataAddress { get; set; }
        
        public string AvatarBundlesAddress { get; set; }
        public string IslandBundlesAddress { get; set; }
        public string DecalsBundlesAddress { get; set; }
        public string TournamentBundlesAddress { get; set; }
    }
}
