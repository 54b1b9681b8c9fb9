namespace MideRel.DownloadableContent.Data
{
    public class BundleDownloadParams
    {
        public BundleDownloadParams(string serverAddress, string bundleName, int bundleVersion, float timeoutSecs = 0f, uint crc = 0u)
        {
            ServerAddress = serverAddress;
            BundleName = bundleName;
            BundleVersion = bundleVersion;
            TimeoutSecs = timeoutSecs;
        }

        public string ServerAddress { get; private set; }

        public string BundleName { get; private set; }

        public int BundleVersion { get; private set; }

        public float TimeoutSecs { get; private set; }

        public string Url { get; internal set; }
    }
}
