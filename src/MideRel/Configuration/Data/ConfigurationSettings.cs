using Newtonsoft.Json;
using UnityEngine;

namespace MideRel.Configuration.Data
{
    public class ConfigurationSettings
    {
        private const string SETTINGS_RESOURCE_NAME = "ConfigurationSettings";

        private static ConfigurationSettings _instance;

        public static ConfigurationSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    var settings = Resources.Load<TextAsset>(SETTINGS_RESOURCE_NAME);
                    _instance = new ConfigurationSettings
                    {
                        Data = settings == null ? new ConfigurationSettingsData() : JsonConvert.DeserializeObject<ConfigurationSettingsData>(settings.text)
                    };
                }

                return _instance;
            }
        }

        public ConfigurationSettingsData Data { get; private set; }
    }
}
