using MideRel.Configuration.Data;
using MideRel.Configuration.Interfaces;

namespace MideRel.Configuration.Concrete
{
    public class ConfigurationManager : IConfigurationManager
    {
        private readonly ConfigurationSettingsData _data;

        public ConfigurationManager(ConfigurationSettingsData data)
        {
            _data = data;
        }

        public T GetConfiguration<T>() where T : IConfigurable, new()
        {
            return _data.GetConfigurable<T>();
        }
    }
}
