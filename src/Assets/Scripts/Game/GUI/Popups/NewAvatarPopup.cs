/*
 * Displays an avatar received from a chest and lets the player equip it now or go back. Show reads
 * the sequence data, picks the avatar id, writes a message formatted with the avatar's category
 * and logs the opening. Both buttons and Close start the same delayed close. The delayed close
 * locks input, clears the dark background and triggers the fade-out animation. After one second it
 * reports whether Use Now was chosen, destroys the popup and releases the lock.
 */
using System.Collections;
using MideRel;
using PirateKings.Assets.Scripts.Game.MyPirateAvatar.Helpers;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Popups.Base;
using PirateKings.Input;
using TMPro;
using UnityEngine;

namespace PirateKings.GUI.Popups
{
    public class NewAvatarPopup : AbstractPopup
    {
        private const string FADEOUT_TRIGGER = "FadeOut";
        private const float CLOSE_DELAY = 1f;

        [SerializeField] private GameObject _newBanner;
        [SerializeField] private GameObject _textsAndButtons;
        [SerializeField] private TextMeshProUGUI _foundNewAvatarText;

        [SerializeField] private Animator _popupAnimator;
        [SerializeField] private ParticleSystem _particleSystem;

        private PirateAvatarReceiveSequenceData _responseData;
        private bool _clickedUseNow;

        protected void Awake()
        {
            _textsAndButtons.SetActive(false);
        }

        public override void Show(object data)
        {
            JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupOpened();

            _responseData = (PirateAvatarReceiveSequenceData)data;

            // A new avatar uses PirateAvatar and a duplicate uses DuplicateAvatarId;
            // ButtonGuiUseNow repeats this choice so both refer to the same avatar.
            var avatarId = _responseData.IsNew ? _responseData.PirateAvatar : _responseData.DuplicateAvatarId;
            var pirateAvatar = JellyServiceLocator.PirateAvatarsInventory[avatarId];
            // An id missing from the inventory gives Undefined. GetAvatarCategory blanks only
            // None, so Undefined still goes through the localization helper.
            var category = pirateAvatar == null ? PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.Undefined : pirateAvatar.Category;

            _foundNewAvatarText.text = string.Format(PirateKingStrings.YouGotPirateFormat, GetAvatarCategory(category));

            AnalyticsManager.LogPopupOpened(
                MessagePopup.PopupType.AvatarReceived, PopupTrigger.Chest, _responseData.ChestID, string.Empty,
                string.Empty, -1, string.Empty, 1);
        }

        private string GetAvatarCategory(Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType category)
        {
            // None yields an empty string, so the message format receives an empty category.
            return category == Game.MyPirateAvatar.DataTypes.PirateAvatarCategoryType.None ? string.Empty : PirateAvatarCategoryDisplayHelper.ToLocalizedString(category);
        }

        public void ButtonGuiUseNow()
        {
            var avatarId = _responseData.IsNew ? _responseData.PirateAvatar : _responseData.DuplicateAvatarId;
            JellyServiceLocator.PirateAvatarsInventory.SetCurrentPlayerAvatar(avatarId, true, true);
            JellyServiceLocator.GameplayEventBus.ReportPirateAvatarUseNowClicked(avatarId);

            JellySingletonHolder<FXManager, FXManager>.Instance.EndAvatarBoughtSequence();

            // Stored because the result is reported only after the close delay, in CloseWithDelay.
            _clickedUseNow = true;
            StartCoroutine(CloseWithDelay(CLOSE_DELAY));
            // Logged at once, while the popup is still fading out.
            LogPopupClosed(AnalyticsManager.ExtraData.UseAvatar);
        }

        public void ButtonGuiBack()
        {
            _clickedUseNow = false;
            StartCoroutine(CloseWithDelay(CLOSE_DELAY));
            LogPopupClosed(AnalyticsManager.ExtraData.PopupClosed);
        }

        private void LogPopupClosed(AnalyticsManager.ExtraData extraData)
        {
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.AvatarReceived, extraData, PopupTrigger.Chest,
                _responseData.ChestID, string.Empty, string.Empty, -1, string.Empty);
        }

        private IEnumerator CloseWithDelay(float delaySecs)
        {
            // Input is locked for the whole delay so another button press can't start a second
            // close coroutine.
            var closingInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "closing popup", false));
            StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance
            .SetBackground(UguiDarkBackgrounds.BackgroundType.None));
            _popupAnimator.SetTrigger(FADEOUT_TRIGGER);
            // Sets the particle start size to zero for the fade-out.
            _particleSystem.startSize = 0f;

            yield return new WaitForSeconds(delaySecs);
            // Also called in ButtonGuiUseNow, so the Use Now path reaches it twice.
            JellySingletonHolder<FXManager, FXManager>.Instance.EndAvatarBoughtSequence();
            JellyServiceLocator.GameplayEventBus.ReportNewAvatarPopupClosed(_clickedUseNow, _responseData);
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so the unlock on the next line still
            // runs in this coroutine.
            JellyServiceLocator.InputManager.UnlockInput(closingInputLock);

        }

        protected override bool Close()
        {
            // Any generic close behaves like the back button: the avatar isn't equipped and the
            // delayed close runs.
            ButtonGuiBack();
            return true;
        }
    }
}
