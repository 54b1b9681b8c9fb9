using MideRel.Configuration.Interfaces;

namespace MideRel.Configuration.BuiltIn
{
    public class BuildConfiguration : IConfigurable
    {
        public string DebugLabel { get; set; }

        public bool IsProduction { get; set; }

        public bool IsAutomation { get; set; }

        public string AppleId { get; set; }

        public string ProductName { get; set; }

        public string BundleVersion { get; set; }

        public string BundleId { get; set; }

        public string AndroidKeystoreFilePath { get; set; }

        public string AndroidBuildAlias { get; set; }

        public int AndroidVersionCode { get; set; }

        public string AppsFlyerId { get; set; }
    }
}
