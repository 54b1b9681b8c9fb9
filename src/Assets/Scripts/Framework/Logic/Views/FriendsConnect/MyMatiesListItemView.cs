/*
 * Shows one friend entry in a list: Refresh fills the name, the rank points and the island name
 * looked up from the island level, then loads the profile picture asynchronously; the delete
 * button hands the entry to the friends event bus.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using MideRel;
using PirateKings.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MyMatiesListItemView : VirtualListItemView<MyMatiesViewData>
    {
        [SerializeField] private Image _profileImage;
        [SerializeField] private TextMeshProUGUI _playerNameText;
        [SerializeField] private TextMeshProUGUI _starsAmoutText;
        [SerializeField] private TextMeshProUGUI _islandNameText;

        public override void Refresh(MyMatiesViewData data) {
            base.Refresh(data);
            SetViewData();
        }

        private void SetViewData() {
            _playerNameText.text = Data.SimplePlayer.Name;
            // "N0" formats with group separators and no decimals, so 12345 shows as "12,345" under
            // an en-US culture.
            _starsAmoutText.text = Data.SimplePlayer.RankPoints.ToString("N0");
            _islandNameText.text = JellyServiceLocator.ResourceManager.GetIslandName(Data.SimplePlayer.IslandLevel);
            SetProfileImage(Data);
        }

        public void OnDeleteBtn() {
            JellyServiceLocator.FriendsConnectorEventBus.ReportMyMatiesListItemDeleteClicked(Data);
        }

        private void SetProfileImage(MyMatiesViewData friend) {
            // Clears the previous sprite so a reused row never shows the last friend's picture
            // while the new one loads; an FBID of 0 takes the pirate avatar path instead of
            // Facebook.
            _profileImage.sprite = null;
            if (friend.SimplePlayer.FBID == 0L) {
                SetPlayerAvatar(friend.SimplePlayer.PirateAvatar);
            }
            else {
                // The callback applies the image only if Data is still the object it was requested
                // for, so a row refreshed meanwhile drops the late result.
                ProfileImageHelper.GetFacebookProfileImage(friend.SimplePlayer.FBID.ToString(), (sprite, scopeId) => { if (Data == friend) OnFacebookImageReceived(sprite, scopeId); });
            }
        }

        private void SetPlayerAvatar(string pirateAvatarId) {
            MyMatiesViewData friend = Data;
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite => { if (Data == friend) _profileImage.sprite = sprite; });
        }

        void OnFacebookImageReceived(Sprite sprite, string scopeId) {
            _profileImage.sprite = sprite;
        }
    }
}
