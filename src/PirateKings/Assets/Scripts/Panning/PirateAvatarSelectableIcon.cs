/*
 * Shows one pirate avatar as a selectable icon in a list. Initialize binds the avatar, subscribes
 * to its ownership changes and requests the icon sprites asynchronously. A loading view stays up
 * until the request succeeds, and only then does the icon take its sprite and availability tint.
 * Selection is local state that Select allows only for a loaded, owned and unselected icon. Clicks
 * are reported to the gameplay event bus together with the current flags.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarSelectableIcon : MonoBehaviour
    {
        public bool WasIncorrectlyLoaded { get; private set; }
        /// <summary>
        /// Empty until Initialize has run.
        /// </summary>
        public string DisplayedAvatarId => _pirateAvatar == null ? string.Empty : _pirateAvatar.Id;
        public bool IsSelected { get; private set; }
        public bool IsAvailable { get; private set; }
        private bool IsSuccessfullyLoaded { get; set; }
        public Rect IconRect { get { return _iconImage.rectTransform.rect; } }
        [SerializeField] private Image _iconImage;
        [SerializeField] private Image _selectedVSymbol;
        /// <summary>
        /// The same tint marks both a loading icon and an avatar the user does not own.
        /// </summary>
        [SerializeField] private Color _avatarIsUnavailableColor;
        [SerializeField] private GameObject _loadingIcon;

        private PirateAvatar _pirateAvatar;
        private Color _avatarIsAvailableColor = Color.white;

        public void OnIconClicked()
        {
            // Initialize must have run first, since this reads _pirateAvatar.Id. The click is only
            // reported, and this method does not change the selection.
            JellyServiceLocator.GameplayEventBus.ReportPirateAvatarIconClicked(_pirateAvatar.Id, 
                IsSelected, IsAvailable);
        }

        public void Initialize(PirateAvatar pirateAvatar)
        {
            _pirateAvatar = pirateAvatar;

            // Removing the handler before adding it keeps a repeated Initialize with the same
            // avatar from registering it twice.
            _pirateAvatar.BelongsToUserChanged -= OnBelongsToUserChanged;
            _pirateAvatar.BelongsToUserChanged += OnBelongsToUserChanged;

            TryLoadVisualData();
        }

        public void TryLoadVisualData()
        {
            TurnOnLoadingView();
            IsSuccessfullyLoaded = false;

            _pirateAvatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                // On any failure the loading view stays on and IsSuccessfullyLoaded stays false,
                // so Select refuses. Only ErrorDownloadingBundle sets WasIncorrectlyLoaded, and
                // calling TryLoadVisualData again retries.
                if (callResult != PirateAvatarsInventoryCallResultType.Ok)
                {
                    if (callResult == PirateAvatarsInventoryCallResultType.ErrorDownloadingBundle)
                    {
                        WasIncorrectlyLoaded = true;
                    }

                    return;
                }

                IsSuccessfullyLoaded = true;
                WasIncorrectlyLoaded = false;

                // A null icon set still counts as loaded; the image keeps whatever sprite it had.
                if (icons != null)
                {
                    SetAvatarSprites(icons.PirateInBucketSprite);
                }

                TurnOffLoadingView();
                // Availability is applied only after a successful load, because TurnOnLoadingView
                // has just tinted the icon as unavailable.
                SetAvailability(_pirateAvatar.BelongsToUser);
            });
        }

        private void SetAvatarSprites(Sprite inBuckedSprite)
        {
            if (inBuckedSprite == null)
            {
                return;
            }
            
            _iconImage.gameObject.SetActive(true);
            _iconImage.sprite = inBuckedSprite;
        }

        /// <summary>
        /// Returns true only when the state changed. It returns false if the icon is not loaded,
        /// the avatar is not owned, or the icon is already selected.
        /// </summary>
        public bool Select()
        {
            if (!IsSuccessfullyLoaded) { return false; }
            if (!IsAvailable) { return false; }
            if (IsSelected) { return false; }

            IsSelected = true;
            SwitchToSelectedView();

            return true;
        }

        public void Deselect()
        {
            if (!IsSelected) { return; }
            if (!IsSelected) { return; }

            IsSelected = false;
            SwitchToUnselectedView();
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the avatar from calling into this component after it is
            // destroyed.
            if (_pirateAvatar != null)
            {
                _pirateAvatar.BelongsToUserChanged -= OnBelongsToUserChanged;
            }
        }

        private void OnBelongsToUserChanged(bool belongsToUser)
        {
            SetAvailability(belongsToUser);
        }

        private void TurnOnLoadingView()
        {
            _iconImage.gameObject.SetActive(true);
            _iconImage.color = _avatarIsUnavailableColor;
            _loadingIcon.SetActive(true);
        }

        private void TurnOffLoadingView()
        {
            if (_loadingIcon == null) { return; }
            _loadingIcon.SetActive(false);
        }

        private void SwitchToSelectedView()
        {
            _selectedVSymbol.gameObject.SetActive(true);
            _selectedVSymbol.enabled = true;
        }

        private void SwitchToUnselectedView()
        {
            _selectedVSymbol.gameObject.SetActive(false);
            _selectedVSymbol.enabled = false;
        }

        private void SetAvailability(bool isAvailable)
        {
            // Selection is left untouched here, so a selected icon that becomes unavailable stays
            // selected.
            IsAvailable = isAvailable;

            if (IsAvailable)
            {
                SwitchToAvailableView();
            }
            else
            {
               SwitchToUnvailableView();
            }
        }

        private void SwitchToAvailableView()
        {
            _iconImage.color = _avatarIsAvailableColor;
        }

        private void SwitchToUnvailableView()
        {
            _iconImage.color = _avatarIsUnavailableColor;
        }
    }
}
