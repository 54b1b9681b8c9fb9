/*
 * Prelogin debug panel that shows, at Start, the name of the active game configuration in a text
 * field.
 */
using PirateKings.Debug.AdminPanel.Common;
using MideRel;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
    public class ChangeServerAdminPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _currentServerText;

        protected void Start()
        {
            string serverTypeStr = JellyServiceLocator.GameConfig.ConfigurationName;
            SetCurrentServerText(serverTypeStr);
        }

        public void SetNewServerAddress(string serverTypeStr)
        {
        }

        /// <summary>
        /// Writes the given name to the label as is.
        /// </summary>
        private void SetCurrentServerText(string serverTypeStr)
        {
            _currentServerText.text = serverTypeStr;
        }

        public void SetCustomServerAddress(InputField inputField)
        {
        }
    }
}
