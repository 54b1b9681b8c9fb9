/*
 * Draws one row of the gift friend list: a profile picture, a name and a selection toggle. Once a
 * gift has already gone to that friend, the row is greyed out, its toggle is hidden and its
 * details button stops responding. Refresh binds the row to a GiftFriend. Pictures load through
 * callbacks, so each callback compares the current Data with the friend it was requested for.
 * SetChecked plays a sound, flips the friend's IsSelected flag and mirrors it on the toggle. Awake
 * builds the grey material that DisableItem applies, so it has to run before any disabled refresh.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Managers.Gifting;
using PirateKings.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts {
    public class GiftFriendsListItemView : VirtualListItemView<GiftFriend> {
        /// <summary>
        /// Awake sets this float to 1 on a copy of the grey source material, and DisableItem then
        /// puts that copy on the profile picture.
        /// </summary>
        private const string ENABLED_OUTGRAY_SHADER_PROPERTY_NAME = "_Enabled";
        private const float OUTGRAY_ENABLED_VALUE = 1;

        [SerializeField]
        private Image _profileImage;

        [SerializeField]
        private Text _friendName;

        [SerializeField]
        private Toggle _toggle;
        [SerializeField]
        private Material _outgraySourceMaterial;
        [SerializeField]
        private Material _outgrayTransparentSourceMaterial;

        [SerializeField]
        private Image _backgroundImage;
        [SerializeField]
        private Image _borderImage;
        [SerializeField]
        private RawImage _profilePicOutlineImage;

        [SerializeField]
        private Color _enabledBgColor;
        [SerializeField]
        private Color _enabledTextColor;
        [SerializeField]
        private Color _disabledTextColor;

        [SerializeField]
        private UnityEngine.UI.Button _detailsButton;

        private string _secretKey;
        private Material _outgrayMaterial;
        /// <summary>
        /// White at alpha 0 and at alpha 0.3, which DisableItem uses for the background and the
        /// border.
        /// </summary>
        private Color _transparentColor = new Color(1f, 1f, 1f, 0f);
        private Color _halfTransparentColor = new Color(1f, 1f, 1f, 0.3f);

        /// <summary>
        /// Reads the toggle, which Refresh and SetChecked keep in step with Data.IsSelected.
        /// </summary>
        public bool IsChecked => _toggle.isOn;

        private void Awake() {
            // The material is copied so that setting the float does not change the shared source
            // asset.
            _outgrayMaterial = new Material(_outgraySourceMaterial);
            _outgrayMaterial.SetFloat(ENABLED_OUTGRAY_SHADER_PROPERTY_NAME, OUTGRAY_ENABLED_VALUE);
        }

        public override void Refresh(GiftFriend friend) {
            base.Refresh(friend);

            SetProfileImage(friend);
            _friendName.text = Localization.FixRightToLeft(friend.Name);
            _toggle.isOn = friend.IsSelected;

            // Both branches set every control they touch, so any state a previous friend left on
            // this row is overwritten.
            if (friend.IsAlreadySentTo) {
                DisableItem();
            } else {
                EnableItem();
            }
        }

        private void SetProfileImage(GiftFriend friend) {
            // Cleared first so the previous picture does not stay on screen while the new one
            // loads.
            _profileImage.sprite = null;
            // An FBID of 0 is treated as having no Facebook account, so the pirate avatar is used
            // instead.
            if (friend.PlayerData.FBID == 0) {
                SetPlayerAvatar(friend.PlayerData.PirateAvatar);
            } else {
                ProfileImageHelper.GetFacebookProfileImage(friend.PlayerData.FBID.ToString(), (sprite, scopeId) => {
                    // The image is dropped if the row has been bound to another friend before it
                    // arrives.
                    if (Data == friend) OnFacebookImageReceived(sprite, scopeId);
                });
            }
        }

        private void SetPlayerAvatar(string pirateAvatarId) {
            GiftFriend friend = Data;
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite => {
                if (Data == friend) _profileImage.sprite = sprite;
            });
        }

        private void OnFacebookImageReceived(Sprite sprite, string scopeId) {
            _profileImage.sprite = sprite;
        }

        private void SetProfileImage() {
        }

        private void EnableItem() {
            _detailsButton.interactable = true;
            _toggle.gameObject.SetActive(true);
            _profileImage.material = null;
            _profilePicOutlineImage.material = null;

            _backgroundImage.color = _enabledBgColor;
            _borderImage.color = Color.white;
            _friendName.color = _enabledTextColor;
        }

        private void DisableItem() {
            _detailsButton.interactable = false;
            _toggle.gameObject.SetActive(false);
            _profileImage.material = _outgrayMaterial;
            _profilePicOutlineImage.material = _outgrayTransparentSourceMaterial;

            _backgroundImage.color = _transparentColor;
            _borderImage.color = _halfTransparentColor;
            _friendName.color = _disabledTextColor;
        }

        public void SetChecked() {
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterOut, false, 0f, 1f);
            Data.IsSelected = !Data.IsSelected;
            _toggle.isOn = Data.IsSelected;
        }
    }
}
