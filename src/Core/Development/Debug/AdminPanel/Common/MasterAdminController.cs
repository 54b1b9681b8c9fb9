/*
 * Top admin panel that destroys itself outside development builds, shows the configured server
 * address and can force a Crashlytics crash.
 */
using Fabric.Crashlytics;
using MideRel;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.Common
{
    public class MasterAdminController : AbstractAdminPanel
    {
        [SerializeField]
        private Text _serverAddressText;

        protected void Awake()
        {
            if (!JellyServiceLocator.GameConfig.IsDevelopment)
            {
                Destroy(gameObject);
            }
            // Destroy is deferred, so this line still runs.
            _serverAddressText.text = JellyServiceLocator.GameConfig.PirateKingsServerAddress;
        }

        public void Crash()
        {
            Crashlytics.Crash();
        }
    }
}
