/*
 * Shows a confirmation popup for removing a friend: InitializeView puts the friend's name into the
 * warning text and loads a profile picture, which is either a pirate avatar or a Facebook image
 * depending on the friend's FBID. The yes and cancel buttons only raise events, so the removal
 * itself is left to whoever subscribes to them.
 */
using System;
using MideRel.Extensions;
using PirateKings.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class RemoveFriendPopupView : BasePopupView
    {
        public event Action YesButtonClicked;
        public event Action CancelButtonClicked;

        /// <summary>
        /// {0} is the only placeholder and receives the player's name; the tags around it are
        /// TextMeshPro rich text markup.
        /// </summary>
        private const string WARNING_TEXT_FORMAT = "Are you sure you want to remove <#00FFFF><font=\"MikadoMedium\" material=\"MikadoMedium - WhiteWithBlackStroke\">{0}</color></font> from your maties list?";
        [SerializeField]
        private Image _profileImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _warningTextMeshProUgui;

        public void InitializeView(MyMatiesViewData viewData) {
            _warningTextMeshProUgui.text = string.Format(WARNING_TEXT_FORMAT, viewData.SimplePlayer.Name);
            SetProfileImage(viewData);
        }

        private void SetProfileImage(MyMatiesViewData friend) {
            // The sprite is cleared first so one from an earlier friend does not stay visible
            // until a callback below assigns the new one.
            _profileImage.sprite = null;
            // An FBID of zero takes the pirate avatar path; any other value is looked up as a
            // Facebook image by its decimal string.
            if (friend.SimplePlayer.FBID == 0L) {
                SetPlayerAvatar(friend.SimplePlayer.PirateAvatar);
            } else {
                ProfileImageHelper.GetFacebookProfileImage(friend.SimplePlayer.FBID.ToString(), OnFacebookImageReceived);
            }
        }

        private void SetPlayerAvatar(string pirateAvatarId) {
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite => { _profileImage.sprite = sprite; });
        }

        void OnFacebookImageReceived(Sprite sprite, string scopeId) {
            _profileImage.sprite = sprite;
        }

        public void OnYesButton() {
            YesButtonClicked.SafeInvoke();
        }

        public void OnCancelButton() {
            CancelButtonClicked.SafeInvoke();
        }
    }
}
