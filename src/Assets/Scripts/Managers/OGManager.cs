/*
 * Returns early unless the Facebook wrapper reports a login. Otherwise it sends one fixed GET
 * request through FB.API with no callback.
 */
using Facebook.Unity;
using MideRel;
using UnityEngine;

public static class OGManager
{
    public static void SendOg()
    {
        if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            return;
        }
        FB.API("/me?ck_islands:unlock?treasure_chest=http%3A%2F%2Fsamples.ogp.me%2F231224007048789"
        , HttpMethod.GET, null);
    }
}
