using MideRel;
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestListItemView : VirtualListItemView<MatiesRequestViewData>
    {
        [SerializeField] private Image _profileImage;
        [SerializeField] private TextMeshProUGUI _playerNameText;
        [SerializeField] private TextMeshProUGUI _starsAmoutText;
        [SerializeField] private GameObject _newRequestIndicator;
        [SerializeField] private GameObject _answerButtons;

        public override void Refresh(MatiesRequestViewData data) {
            base.Refresh(data);
            SimplePlayer friend = data.FriendRequest.Friend;
            _playerNameText.text = friend.Name;
            _starsAmoutText.text = friend.RankPoints.ToString("N0");
            _newRequestIndicator.SetActive(data.FriendRequest.IsNew);
            _answerButtons.SetActive(!data.IsAnswered);
            _profileImage.sprite = null;
            if (friend.FBID == 0L) {
                ProfileImageHelper.GetPlayerAvatar(friend.PirateAvatar, sprite => { if (Data == data) _profileImage.sprite = sprite; });
            }
            else {
                ProfileImageHelper.GetFacebookProfileImage(friend.FBID.ToString(), (sprite, scopeId) => { if (Data == data) _profileImage.sprite = sprite; });
            }
        }

        public void OnAyeBtn() {
            Answer();
            JellyServiceLocator.FriendsConnectorEventBus.ReportRequestAyeButtonClicked(Data);
        }

        public void OnNayBtn() {
            Answer();
            JellyServiceLocator.FriendsConnectorEventBus.ReportRequestNayButtonClicked(Data);
        }

        private void Answer() {
            Data.IsAnswered = true;
            _answerButtons.SetActive(false);
        }
    }
}
