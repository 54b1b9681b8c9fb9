/*
 * Runs the pirate avatar inventory screen. It fills each category displayer, keeps one selected
 * icon across all of them, shows that avatar's stand pose in a large image, and keeps the
 * collected-count text current. It subscribes to the gameplay event bus in Awake and unsubscribes
 * in OnDestroy. When the new-avatar popup closes, it locks input and scrolls to the avatar's
 * category. After the scroll it plays the star and vortex effects and marks the avatar as owned,
 * then releases the lock FINAL_EFFECT_LENGTH seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.Events;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarInventoryDisplayer : MonoBehaviour
    {
        /// <summary>
        /// The star flies for STAR_EFFECT_LENGTH seconds, and the particle burst starts
        /// STAR_FINALIZE_EFFECT_LENGTH seconds after it lands: 1.3 + 0.85 = 2.15 s in all.
        /// </summary>
        private const float STAR_EFFECT_LENGTH = 1.3f;
        private const float STAR_FINALIZE_EFFECT_LENGTH = 0.85f;
        /// <summary>
        /// The vortex effect lives this long, and input unlocks this long after the sequence
        /// starts, at 2.0 s. That is before the 2.15 s star burst begins.
        /// </summary>
        private const float FINAL_EFFECT_LENGTH = 2.0f;

        private const float SCROLL_EFFECT_LENGTH = 1.0f;

        /// <summary>
        /// A vertical normalized position of 1 puts the ScrollRect at its top.
        /// </summary>
        private const float INITIAL_PIRATE_AVATAR_SCROLLER_NORMALIZED_POSITION = 1f;

        [SerializeField]
        private PirateAvatarCategoryDisplayer[] _categoryDisplayers;
        [SerializeField]
        private UnityEngine.UI.Image _bigPirateAvatarIcon;
        [SerializeField]
        private UnityEngine.UI.Image _bucketFrontSide;
        [SerializeField]
        private UnityEngine.UI.Image _bucketBackSide;
        [SerializeField]
        private UnityEngine.UI.Text _avatarsCollectedText;
        [SerializeField]
        private UnityEngine.UI.ScrollRect _displayerScrollRect;

        [SerializeField]
        private GameObject _newAvatarEffectPrefab;
        [SerializeField]
        private RectTransform _starFinalPosition;
        [SerializeField]
        private ParticleSystem _starsEffectParticleSystem;

        private Color _ghostColor = new Color(0.175f, 0.175f, 0.175f);

        /// <summary>
        /// Taken when the new-avatar sequence starts. FinalEffectUnlockInput releases whatever lock
        /// this field holds at that moment.
        /// </summary>
        private InputLockObject _animationInputLock;

        private IPirateAvatarsInventory Inventory { get { return JellyServiceLocator.PirateAvatarsInventory; } }

        private RectTransform _bigAvatarIconRectTransform;

        /// <summary>
        /// Resolves the RectTransform on first use and caches it for later pivot changes.
        /// </summary>
        private RectTransform BigAvatarIconRectTransform
        {
            get
            {
                if (this._bigAvatarIconRectTransform == null)
                {
                    this._bigAvatarIconRectTransform = this._bigPirateAvatarIcon.GetComponent<RectTransform>();
                }

                return this._bigAvatarIconRectTransform;
            }
        }

        private void Awake()
        {
            this.SubscribeToGameplayEvents();
        }

        private void OnDestroy()
        {
            this.UnsubscribeFromGameplayEvents();
        }

        /// <summary>
        /// Handles the close of the new-avatar popup. Nothing happens, and no input lock is taken,
        /// when no displayer has an icon for the avatar. The tween is a temporary component that
        /// destroys itself on completion. The effects run only after the scroll ends. The "use now"
        /// selection comes after the effects start, so the big icon changes while the vortex plays.
        /// </summary>
        private void GameplayEventBusOnNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            var avatar = this.GetAvatarToUse(avatarSequenceData);
            var avatarIcon = this.GetAvatarIconById(avatar);

            if (avatarIcon == null)
            {
                return;
            }

            // Input stays locked through the scroll and the effects. It is released only by
            // FinalEffectUnlockInput, which is scheduled once the scroll ends.
            this._animationInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "new avatar anim sequence", false));

            var tweener = gameObject.AddComponent<ValueToTween>();
            var endNormalizedScrollValue = this.CalculateNormalizedScrollValue(avatarSequenceData);

            // Each tween step writes straight into the scroll rect, so the list moves smoothly
            // from its current position to the category's position.
            tweener.OnValueChanged += (value) => _displayerScrollRect.verticalNormalizedPosition = value;
            tweener.OnTweenComplete += () =>
            {
                Destroy(tweener);
                tweener = null;

                this.PlayNewAvatarAnimationSequence(avatarSequenceData, avatarIcon);

                if (clickedUseNow)
                {
                    this.SetSelectedAvatarById(avatar);
                }
            };

            tweener.Play(_displayerScrollRect.verticalNormalizedPosition, endNormalizedScrollValue, SCROLL_EFFECT_LENGTH, Easing.EaseType.easeInOutSine);
        }

        /// <summary>
        /// Stars play only when the avatar is new or a duplicate id is set. The vortex, the owned
        /// state and the delayed unlock happen in every case.
        /// </summary>
        private void PlayNewAvatarAnimationSequence(PirateAvatarReceiveSequenceData avatarSequenceData, PirateAvatarSelectableIcon avatarIcon)
        {
            if (avatarSequenceData.IsNew || !avatarSequenceData.DuplicateAvatarId.IsNullOrEmpty())
            {
                this.PlayStarSequence(avatarIcon);
            }

            StartCoroutine(this.PlayVortexEffect(avatarIcon));

            this.SetNewAvatarState(avatarSequenceData);

            this.Invoke(this.FinalEffectUnlockInput, FINAL_EFFECT_LENGTH);
        }

        private void FinalEffectUnlockInput()
        {
            JellyServiceLocator.InputManager.UnlockInput(this._animationInputLock);
        }

        private void PlayStarSequence(PirateAvatarSelectableIcon avatarIcon)
        {
            // The star starts at the icon's lower edge: the icon's position moved down by half the
            // icon rect's height. It uses the target's z so the flight stays in one depth plane.
            var effectStartPosition = avatarIcon.transform.position;
            effectStartPosition.y -= avatarIcon.IconRect.height * 0.5f;
            effectStartPosition.z = this._starFinalPosition.position.z;

            JellySingletonHolder<GUIManager, GUIManager>.Instance.AvatarMenuFlyingStar.Play(effectStartPosition, this._starFinalPosition.position, STAR_EFFECT_LENGTH);

            // Schedules the particle burst for after the flight plus the finalize delay.
            this.Invoke(this.FinalStarEffect, STAR_EFFECT_LENGTH + STAR_FINALIZE_EFFECT_LENGTH);
        }

        private void FinalStarEffect()
        {
            this._starsEffectParticleSystem.Play();
        }

        /// <summary>
        /// Runs as a coroutine. The effect is parented with worldPositionStays false, so it takes
        /// the icon's local frame and moves with it. It is destroyed after FINAL_EFFECT_LENGTH.
        /// </summary>
        private IEnumerator PlayVortexEffect(PirateAvatarSelectableIcon avatarIcon)
        {
            var effect = Object.Instantiate(this._newAvatarEffectPrefab);
            effect.transform.SetParent(avatarIcon.transform, false);

            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AvatarListed);

            yield return new WaitForSeconds(FINAL_EFFECT_LENGTH);

            Destroy(effect.gameObject);
        }

        /// <summary>
        /// Marks the avatar as owned, recounts the collected text from the inventory, and reports
        /// the new unique count to analytics.
        /// </summary>
        private void SetNewAvatarState(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            var avatarToUse = this.GetAvatarToUse(avatarSequenceData);
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarToUse];

            avatar.BelongsToUser = true;
            this.SetCollectedAvatarsText();
            AnalyticsManager.UpdateUniqueAvatars();
        }

        /// <summary>
        /// Maps a category to a vertical scroll position, where 0 is the bottom. Without Special
        /// avatars, Common, Rare and Legendary get 2, 1 and 0. When any Special avatar exists, each
        /// of those is raised by one and Special takes 0, which orders the categories from top to
        /// bottom.
        /// </summary>
        private float CalculateNormalizedScrollValue(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            Dictionary<PirateAvatarCategoryType, int> categoryCoefficients = new Dictionary<PirateAvatarCategoryType, int>()
            {
                { PirateAvatarCategoryType.Common, 2 },
                { PirateAvatarCategoryType.Rare, 1 },
                { PirateAvatarCategoryType.Legendary, 0 },
            };

            var specialAvatars = JellyServiceLocator.PirateAvatarsInventory[PirateAvatarCategoryType.Special];
            if (specialAvatars.Count > 0)
            {
                categoryCoefficients[PirateAvatarCategoryType.Common]++;
                categoryCoefficients[PirateAvatarCategoryType.Rare]++;
                categoryCoefficients[PirateAvatarCategoryType.Legendary]++;
                categoryCoefficients[PirateAvatarCategoryType.Special] = 0;
            }

            var avatarId = this.GetAvatarToUse(avatarSequenceData);
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarId];

            var coef = categoryCoefficients[avatar.Category];

            // Dividing by the entry count minus one spreads the categories over 0–1. Without
            // Special, Rare gives 1/(3−1) = 0.5. With Special, Rare gives 2/(4−1) ≈ 0.67 and
            // Legendary gives 1/3 ≈ 0.33.
            var val = (float)coef / (categoryCoefficients.Values.Count - 1);
            var endNormalizedScrollValue = Mathf.Clamp01(val);
            return endNormalizedScrollValue;
        }

        /// <summary>
        /// Deselects first so that only one icon is selected across all displayers, then updates
        /// both the icon and the big image.
        /// </summary>
        public void SetSelectedAvatarById(string avatarId)
        {
            this.DeselectPreviouslySelectedIcon();

            this.SelectPirateAvatarIconById(avatarId);
            this.SetBigPirateAvatarIconById(avatarId);
        }

        private void SelectPirateAvatarIconById(string avatarId)
        {
            var avatarToSelect = this.GetAvatarIconById(avatarId);
            if (avatarToSelect != null)
            {
                avatarToSelect.Select();
            }
        }

        private void DeselectPreviouslySelectedIcon()
        {
            var avatarToDeselect = this.GetCurrentlySelectedIcon();
            if (avatarToDeselect != null)
            {
                avatarToDeselect.Deselect();
            }
        }

        private void SetBigPirateAvatarIconById(string avatarId)
        {
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarId];
            // The sprite arrives through a callback. A null pose leaves the big image as it was.
            // The pivot is taken from the sprite so each pose sits on its own anchor point.
            avatar.GetStandPoseSprite((callResult, standPose) =>
            {
                if (standPose == null)
                {
                    return;
                }

                this._bigPirateAvatarIcon.gameObject.SetActive(true);
                this._bigPirateAvatarIcon.sprite = standPose;
                this.BigAvatarIconRectTransform.pivot = standPose.NormalizedPivot();
            });
        }

        /// <summary>
        /// Returns the first selected icon in displayer array order, or null when none is selected.
        /// </summary>
        private PirateAvatarSelectableIcon GetCurrentlySelectedIcon()
        {
            foreach (var categoryDisplayer in this._categoryDisplayers)
            {
                var icon = categoryDisplayer.GetSelectedIcon();
                if (icon != null)
                {
                    return icon;
                }
            }

            return null;
        }

        /// <summary>
        /// The first displayer that reports the id supplies the icon. Returns null when no
        /// displayer has it.
        /// </summary>
        private PirateAvatarSelectableIcon GetAvatarIconById(string avatarId)
        {
            foreach (var categoryDisplayer in this._categoryDisplayers)
            {
                if (categoryDisplayer.HasAvatar(avatarId))
                {
                    return categoryDisplayer.GetAvatarIconById(avatarId);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string rather than null when nothing is selected.
        /// </summary>
        public string SelectedAvatarId
        {
            get
            {
                var avatarIcon = this.GetCurrentlySelectedIcon();
                return avatarIcon == null ? string.Empty : avatarIcon.DisplayedAvatarId;
            }
        }

        private bool GhostAvatarPointerUpHandled { get; set; }
        private bool GhostShouldBeHandledByDragEnd { get; set; }

        /// <summary>
        /// Loads the icons, then the counter text, then jumps the scroller to the top.
        /// </summary>
        public void Initialize()
        {
            this.LoadAndDisplayAvatars();
            this.SetCollectedAvatarsText();
            this.ResetScrollerPosition();
        }

        private void ResetScrollerPosition()
        {
            this._displayerScrollRect.verticalNormalizedPosition = INITIAL_PIRATE_AVATAR_SCROLLER_NORMALIZED_POSITION;
        }

        private void SetCollectedAvatarsText()
        {
            var presentedInInventoryCount = this.Inventory.PresentedInInventoryCount;
            // The format receives the owned count first and the count shown in the inventory
            // second.
            this._avatarsCollectedText.text = string.Format(PirateKingStrings.PirateAvatar.AvatarsCollected, this.Inventory.OwnedAvatarCount, presentedInInventoryCount);
        }

        private void LoadAndDisplayAvatars()
        {
            foreach (var avatarCategoryDisplayer in this._categoryDisplayers)
            {
                avatarCategoryDisplayer.LoadAndDisplayAvatars();
            }
        }

        /// <summary>
        /// Passes the reload request to every category displayer.
        /// </summary>
        public void LoadIncorrectlyLoadedIcons()
        {
            foreach (var avatarCategoryDisplayer in this._categoryDisplayers)
            {
                avatarCategoryDisplayer.LoadIncorrectlyLoadedIcons();
            }
        }

        /// <summary>
        /// The text is also refreshed whenever the language changes. For the bus events, removing
        /// the handler before adding it means a repeated call still leaves a single subscription.
        /// </summary>
        private void SubscribeToGameplayEvents()
        {
            LocalizationManager.OnLocalizeEvent += this.SetCollectedAvatarsText;

            var gameplayEventBus = JellyServiceLocator.GameplayEventBus;

            gameplayEventBus.PirateAvatarIconClicked -= this.OnPirateAvatarIconClicked;
            gameplayEventBus.PirateAvatarIconClicked += this.OnPirateAvatarIconClicked;

            gameplayEventBus.PirateAvatarUseNowClicked -= this.OnUseNowPopupButtonClicked;
            gameplayEventBus.PirateAvatarUseNowClicked += this.OnUseNowPopupButtonClicked;

            gameplayEventBus.CurrentPlayerAvatarChanged -= this.OnCurrentPlayerAvatarChanged;
            gameplayEventBus.CurrentPlayerAvatarChanged += this.OnCurrentPlayerAvatarChanged;

            gameplayEventBus.PirateAvatarAddedToCategory -= this.OnPirateAvatarAddedToCategory;
            gameplayEventBus.PirateAvatarAddedToCategory += this.OnPirateAvatarAddedToCategory;

            gameplayEventBus.NewAvatarPopupClosed += this.GameplayEventBusOnNewAvatarPopupClosed;
        }

        private void UnsubscribeFromGameplayEvents()
        {
            LocalizationManager.OnLocalizeEvent -= this.SetCollectedAvatarsText;

            var gameplayEventBus = JellyServiceLocator.GameplayEventBus;

            gameplayEventBus.PirateAvatarIconClicked -= this.OnPirateAvatarIconClicked;
            gameplayEventBus.PirateAvatarUseNowClicked -= this.OnUseNowPopupButtonClicked;
            gameplayEventBus.CurrentPlayerAvatarChanged -= this.OnCurrentPlayerAvatarChanged;
            gameplayEventBus.PirateAvatarAddedToCategory -= this.OnPirateAvatarAddedToCategory;

            gameplayEventBus.NewAvatarPopupClosed -= this.GameplayEventBusOnNewAvatarPopupClosed;
        }

        /// <summary>
        /// Avatars whose category has no displayer are ignored.
        /// </summary>
        private void OnPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar)
        {
            var displayer = this.GetDisplayerByCategory(category);
            if (displayer == null)
            {
                return;
            }

            displayer.AddAvatar(avatar);
        }

        private void OnUseNowPopupButtonClicked(string avatarId)
        {
            this.SetSelectedAvatarById(avatarId);
        }

        /// <summary>
        /// Re-selects only when an icon is already selected and it shows a different avatar. This
        /// keeps the displayed selection in step with avatar changes made elsewhere.
        /// </summary>
        private void OnCurrentPlayerAvatarChanged(PirateAvatar avatar)
        {
            var selectedIcon = this.GetCurrentlySelectedIcon();
            if (selectedIcon == null)
            {
                return;
            }

            if (selectedIcon.DisplayedAvatarId.Equals(avatar.Id))
            {
                return;
            }

            this.SetSelectedAvatarById(avatar.Id);
        }

        /// <summary>
        /// Unavailable avatars and clicks on the already-selected icon do nothing. Otherwise it
        /// selects the icon and reports the change on the bus, which the other selection paths do
        /// not do.
        /// </summary>
        private void OnPirateAvatarIconClicked(string avatarId, bool iconWasSelectedBefore, bool avatarAvailable)
        {
            if (!avatarAvailable)
            {
                return;
            }

            if (iconWasSelectedBefore)
            {
                return;
            }

            this.SetSelectedAvatarById(avatarId);
            JellyServiceLocator.GameplayEventBus.ReportSelectedPirateAvatarIconChanged(avatarId);
        }

        /// <summary>
        /// The loop does not stop at the first match, so the last displayer with this category
        /// wins. Returns null when none matches.
        /// </summary>
        private PirateAvatarCategoryDisplayer GetDisplayerByCategory(PirateAvatarCategoryType category)
        {
            PirateAvatarCategoryDisplayer result = null;

            foreach (var displayer in this._categoryDisplayers)
            {
                if (displayer.DisplayerCategory == category)
                {
                    result = displayer;
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the id to act on: the received avatar when it is new, otherwise the stored
        /// duplicate id.
        /// </summary>
        private string GetAvatarToUse(PirateAvatarReceiveSequenceData avatarSequenceData)
        {
            return avatarSequenceData.IsNew ? avatarSequenceData.PirateAvatar : avatarSequenceData.DuplicateAvatarId;
        }
    }
}
