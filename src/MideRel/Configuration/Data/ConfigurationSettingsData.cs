using System;
using System.Collections.Generic;
using MideRel.Configuration.Interfaces;
using Newtonsoft.Json.Linq;

namespace MideRel.Configuration.Data
{
    public class ConfigurationSettingsData
    {
        private readonly Dictionary<Type, IConfigurable> _configurables = new Dictionary<Type, IConfigurable>();

        public string CurrentDeployment { get; set; }

        public Dictionary<string, JObject> Configurables { get; set; }

        public T GetConfigurable<T>() where T : IConfigurable, new()
        {
            IConfigurable configurable;
            if (!_configurables.TryGetValue(typeof(T), out configurable))
            {
                JObject data;
                configurable = Configurables != null && Configurables.TryGetValue(typeof(T).Name, out data) ? data.ToObject<T>() : new T();
                _configurables[typeof(T)] = configurable;
            }

            return (T)configurable;
        }
    }
}
