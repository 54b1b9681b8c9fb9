/*
 * Keeps this object on web and desktop. On other platforms it destroys the object whenever
 * share_game_enabled is true in the login variables.
 */
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class SettingsButtonVisibilityController : MonoBehaviour
    {
        void Awake()
        {
            if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
            {
                return;
            }

            bool regionFilterActive = LoginResponseContainer.LoginResponse.Variables.share_game_enabled;
            if (regionFilterActive)
            {
                Destroy(gameObject);
            }
        }
    }
}
