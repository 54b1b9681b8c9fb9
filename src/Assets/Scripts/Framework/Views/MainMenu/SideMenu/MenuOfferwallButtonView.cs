/*
 * Destroys its GameObject in Start when the login response's offerwall feature flag is off, and
 * otherwise does nothing.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views.FirstMenuPage.SideMenu
{
    public class MenuOfferwallButtonView : MonoBehaviour
    {
        private void Start()
        {
            if (!LoginResponseContainer.LoginResponse.Variables.offerwall_featureflag)
                Destroy(gameObject);
        }
    }
}
