/*
 * Requests the Facebook friends permission. Only when the callback reports success does it log the
 * popup as closed with permissions granted, mark the save as connected to Facebook, and load the
 * scene at build index 1.
 */
using MideRel;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookNoFriendsPermission : MonoBehaviour
    {
        public void GrantFriendsPermission()
        {
            JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, fail) =>
            {
                if (success)
                {
                    AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.FB_FriendPermissions, AnalyticsManager.ExtraData.PermissionsGranted, PopupTrigger.Leaderboard);

                    SaveManager.IsConnectedToFacebook = true;
                    Application.LoadLevel(1);
                }
            });
        }
    }
}
