/*
 * Prelogin debug panel that switches the Facebook app id between entries 0 and 1 of the Facebook
 * settings and shows the active id.
 */
using Facebook.Unity;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
    public class ChangeFacebookIdAdminPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _facebookAppIdText;

        protected void Start()
        {
            SetFacebookAppIdText(FacebookSettings.AppId);
        }

        public void OnProductionFacebookId()
        {
            SetFacebookAppIdIndex(0);
        }

        private void SetFacebookAppIdIndex(int index)
        {
            // The index is set first so AppId returns the newly selected entry, which the label
            // then shows.
            FacebookSettings.SelectedAppIndex = index;
            SetFacebookAppIdText(FacebookSettings.AppId);
        }

        private void SetFacebookAppIdText(string fbAppIdStr)
        {
            _facebookAppIdText.text = fbAppIdStr;
        }

        public void OnDevelopmentFacebookId()
        {
            SetFacebookAppIdIndex(1);
        }
    }
}
