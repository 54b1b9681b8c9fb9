/*
 * Destroys this object on web and desktop, and also whenever share_game_enabled is false in the
 * login variables. That is the opposite of the settings button check.
 */
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class ShareGameRegionVisibilityController : MonoBehaviour
    {
        void Awake()
        {
            if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
            {
                Destroy(gameObject);
            }

            bool regionFilterActive = LoginResponseContainer.LoginResponse.Variables.share_game_enabled;
            if (!regionFilterActive)
            {
                Destroy(gameObject);
            }
        }
    }
}
