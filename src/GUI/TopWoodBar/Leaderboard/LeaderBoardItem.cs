/*
 * Fills one leaderboard row with a rank number, name, score, rank fill bar, a trophy for the top
 * three, a profile picture and the player's pirate flag. Index has to be set before Refresh,
 * because SetTrophy reads it. The picture comes from Facebook when one is available and from the
 * pirate avatar otherwise. Both arrive through callbacks that check the row still shows the same
 * player. Clicks go out through Clicked with the player and the index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using MideRel;
using MideRel.Extensions;
using PirateKings.Utils;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard
{
    public class LeaderBoardItem : MonoBehaviour
    {
        public RectTransform RectTransform { get; private set; }
        public int Index {
            get {
                return _index;
            }
            set {
                _index = value;
                // The number is shown one-based with group separators, so index 0 reads 1 and
                // index 1233 reads 1,234 under an English culture.
                _indexText.text = (value + 1).ToString("N0");
            }
        }

        [SerializeField]
        private TextMeshProUGUI _playerName;

        [SerializeField]
        private TextMeshProUGUI _score;

        [SerializeField]
        private UnityEngine.UI.Image _bgImage;

        [SerializeField]
        private RectTransform _rankFill;

        [SerializeField]
        private Sprite[] _trophyTextures;

        [SerializeField]
        private Image _trophy;

        [SerializeField]
        private TextMeshProUGUI _indexText;

        [SerializeField]
        private RawImage _flagImg;

        [SerializeField]
        private Image _profileImg;

        private int _index;
        private SimplePlayer _player;

        private bool _isMainPlayer;
        
        public event Action<SimplePlayer, int> Clicked; 

        private void Awake() {
            RectTransform = GetComponent<RectTransform>();
        }

        public void Refresh(SimplePlayer player, float rankPercentage) {
            _player = player;
            // Marks whether this row is the local player, which changes how SetProfileImage
            // decides on Facebook.
            _isMainPlayer = JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata.Equals(player);
            _playerName.text = player.Name;
            _score.text = player.RankPoints.ToString("N0");
            // Lerp clamps rankPercentage to 0..1 and maps it to a left offset of 0..110, so 0.5
            // gives 55; the bottom offset is kept.
            _rankFill.offsetMin = new Vector2(Mathf.Lerp(0f, 110f, rankPercentage), _rankFill.offsetMin.y);
            SetTrophy();
            SetProfileImage();
            SetFlagImage();
        }

        private void SetTrophy() {
            // Only indexes 0, 1 and 2 get a trophy, taken from _trophyTextures at that index, so
            // the array needs at least three sprites.
            bool needTrophy = Index < 3;
            _trophy.gameObject.SetActive(needTrophy);
            if (needTrophy) {
                _trophy.sprite = _trophyTextures[Index];
                _trophy.SetNativeSize();
            }
        }

        public void SetBackgroundImage(Sprite sprite) {
            _bgImage.sprite = sprite;
        }

        public void OnItemClicked() {
            Clicked.SafeInvoke(_player, _index);
        }

        private void SetProfileImage() {
            _profileImg.sprite = null;

            PirateKingsFacebook pakFacebook = JellyServiceLocator.PirateKingsFacebook;
            // For the local player the Facebook login state decides; for other players a nonzero
            // FBID does.
            bool isFacebookProfilePicAvailable = _isMainPlayer ? pakFacebook.IsLoggedIn : _player.FBID != 0; 

            if (isFacebookProfilePicAvailable) {
                GetProfilePicFromFacebook(_player);
            } else {
                SetPlayerAvatar();
            }
        }

        private void SetPlayerAvatar() {
            // Captures the bound player so that an avatar arriving after the row has been
            // refreshed for someone else is ignored.
            SimplePlayer player = _player;
            ProfileImageHelper.GetPlayerAvatar(_player.PirateAvatar, avatar => { if (_player == player) OnPlayerAvatarReceived(avatar); });
        }

        private void OnPlayerAvatarReceived(Sprite avatar) {
            _profileImg.sprite = avatar;
        }

        private void SetFlagImage()
        {
            _flagImg.texture = null;

            string pirateId = _player.PirateAvatar;

            // Unknown avatar ids fall back to the default avatar, so the indexer below always gets
            // an existing id.
            if (!JellyServiceLocator.PirateAvatarsInventory.IsAvatarExists(pirateId)) {
                pirateId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
            }

            PirateAvatar pirateAvatar = JellyServiceLocator.PirateAvatarsInventory[pirateId];
            pirateAvatar.GetIconsVisualDataAsync(
                (callResult, icons) => {
                    _flagImg.texture = icons.PirateFlagTexture;
                },
                null);
        }

        private void GetProfilePicFromFacebook(SimplePlayer player) {
            _profileImg.sprite = null;
            ProfileImageHelper.GetFacebookProfileImage(player.FBID.ToString(), OnFacebookImageReceived);
        }

        private void OnFacebookImageReceived(Sprite sprite, string scopeId) {
            // Facebook loads carry no captured player. Instead the returned scope id is matched
            // against the current player's FBID, so a late picture for an earlier player is
            // dropped.
            string playerScopeId = _player.FBID.ToString();

            if (scopeId == playerScopeId) {
                _profileImg.sprite = sprite;
            }
        }
    }
}
