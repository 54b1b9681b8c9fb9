using MideRel.Appsflyer.ConversionDataProvider;
using MideRel.Configuration.Interfaces;

namespace MideRel.Appsflyer.Configuration
{
    public class AppsflyerConfiguration : IConfigurable
    {
        public string DevKey { get; set; }

        public AppsflyerConversionDataProvider GetAppsFlyerProvider(string appId)
        {
            return AppsflyerConversionDataProvider.Create(DevKey, appId);
        }
    }
}
