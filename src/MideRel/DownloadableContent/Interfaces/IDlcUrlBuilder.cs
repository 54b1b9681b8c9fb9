namespace MideRel.DownloadableContent.Interfaces
{
    public interface IDlcUrlBuilder
    {
        string BuildUrl(string serverUrl, string bundleName, int bundleVersion);
    }
}
