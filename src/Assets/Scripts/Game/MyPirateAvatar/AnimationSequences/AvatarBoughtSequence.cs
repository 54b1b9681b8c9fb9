/*
 * Plays the reveal of an avatar from a chest through one Animator's triggers. Appear stores the
 * sequence data, clears old triggers, sets the "new" tag and the particle color, fires the chest
 * appear trigger and then the avatar trigger. SetReadyToOpen assigns the sprite and flag, then
 * waits for OnChestClicked or a timeout before firing the open trigger. That trigger depends on
 * the chest type stored by Appear, so Appear must come first. For duplicates, SaveAvatarForClaim
 * holds an avatar until SetAvatarForClaim shows it. Animation-bus events, subscribed in Start and
 * removed in OnDestroy, pass on the reveal finish and clear the shown avatar after the hide
 * animation.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Chests;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.MyPirateAvatar.AnimationBehaviours;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Game.MyPirateAvatar.AnimationSequences
{
    public class AvatarBoughtSequence : MonoBehaviour
    {

        public event Action RevealedAnimFinished;

        /// <summary>
        /// Unscaled seconds the chest waits for a click before it opens on its own.
        /// </summary>
        private const float CHEST_OPEN_TIMOUT_SECS = 3f;

        /// <summary>
        /// The state name is used by Play in CancelSequence. The other constants are trigger names
        /// and must match those in the Animator controller.
        /// </summary>
        private const string INITIAL_STATE_NAME = "Initial";
        private const string AVATAR_TRIGGER_NAME = "Avatar";
        private const string PEARL_CHEST_APPEAR_TRIGGER_NAME = "PearlChestAppear";
        private const string WOODEN_CHEST_APPEAR_TRIGGER_NAME = "WoodenChestAppear";
        private const string PEARL_CHEST_OPEN_TRIGGER_NAME = "PearlChestOpen";
        private const string WOODEN_CHEST_OPEN_TRIGGER_NAME = "WoodenChestOpen";
        private const string HIDE_TRIGGER_NAME = "AvatarHide";
        private const string HIDE_FOR_DUPLICATE_TRIGGER_NAME = "AvatarHideForDuplicate";

        [SerializeField]
        private Animator _magicChestAnimator;
        [SerializeField]
        private SpriteRenderer _avatarStandingRenderer;
        [SerializeField]
        private MeshRenderer _avatarFlagRenderer;
        [SerializeField]
        private ParticleSystem _effectParticleSystem;
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private TextMeshProUGUI _newText;
        /// <summary>
        /// Colors picked by avatar category in SetParticleEffectColor. The common color is the
        /// fallback for any category not listed there.
        /// </summary>
        [SerializeField]
        private Color _commonColor;
        [SerializeField]
        private Color _rareColor;
        [SerializeField]
        private Color _legandaryColor;
        [SerializeField]
        private Color _specialColor;

        /// <summary>
        /// Set by OnChestClicked and cleared by ResetAllTriggers. It ends the open timeout early.
        /// </summary>
        private bool _isChestClicked = false;
        /// <summary>
        /// Held from SaveAvatarForClaim until SetAvatarForClaim shows it.
        /// </summary>
        private Sprite _duplicateSprite;
        private Texture2D _duplicateFlag;
        /// <summary>
        /// Stored by Appear and read by OpenChest to choose the open trigger.
        /// </summary>
        private PirateAvatarReceiveSequenceData _sequenceData;

        protected void Start()
        {
            var avatarRevealAnimation = _magicChestAnimator.GetBehaviour<NewAvatarReveal>();

            // Both subscriptions are removed again in OnDestroy.
            JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished += OnRevealedAnimFinished;
            JellyServiceLocator.AnimationsEventBus.NewPirateAvatarBoughtHideAnimationFinished += OnNewPirateAvatarBoughtHideAnimationFinished;
        }

        protected void OnDestroy()
        {
            JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished -= OnRevealedAnimFinished;
            JellyServiceLocator.AnimationsEventBus.NewPirateAvatarBoughtHideAnimationFinished -= OnNewPirateAvatarBoughtHideAnimationFinished;
        }

        private void OnRevealedAnimFinished()
        {
            RevealedAnimFinished.SafeInvoke();
        }

        private void OnNewPirateAvatarBoughtHideAnimationFinished()
        {
            // Each clear is guarded, so a missing renderer or material is skipped. This removes
            // the shown avatar once the hide animation ends.
            if (_avatarStandingRenderer != null)
            {
                _avatarStandingRenderer.sprite = null;
            }

            if (_avatarFlagRenderer != null && _avatarFlagRenderer.material != null)
            {
                _avatarFlagRenderer.material.mainTexture = null;
            }
        }

        public void Appear(PirateAvatarReceiveSequenceData sequenceData)
        {
            _sequenceData = sequenceData;
            // Clears leftover triggers and the click flag. Without this, a click from an earlier
            // sequence would open the next chest without waiting.
            ResetAllTriggers();

            SetNewTag(sequenceData.IsNew);

            SetParticleEffectColor(sequenceData);

            // Only the Avatar and Wooden chest types set an appear trigger. Other types get only
            // the avatar trigger.
            if (_sequenceData.ChestType == ChestType.Avatar)
            {
                _magicChestAnimator.SetTrigger(PEARL_CHEST_APPEAR_TRIGGER_NAME);
            }

            if (_sequenceData.ChestType == ChestType.Wooden)
            {
                _magicChestAnimator.SetTrigger(WOODEN_CHEST_APPEAR_TRIGGER_NAME);
            }

            _magicChestAnimator.SetTrigger(AVATAR_TRIGGER_NAME);
        }

        private void SetNewTag (bool isNew)
        {
            _spriteRenderer.enabled = isNew;
            _newText.enabled = isNew;
        }

        private void SetParticleEffectColor(PirateAvatarReceiveSequenceData sequenceData)
        {
            // If the inventory lookup gives null, the particle color stays whatever it was before.
            var pirateAvatar = JellyServiceLocator.PirateAvatarsInventory[sequenceData.PirateAvatar];
            if (pirateAvatar == null)
            {
                return;
            }

            Color particleColor;

            switch (pirateAvatar.Category)
            {
                case PirateAvatarCategoryType.Rare:
                    particleColor = _rareColor;
                    break;
                case PirateAvatarCategoryType.Legendary:
                    particleColor = _legandaryColor;
                    break;
                case PirateAvatarCategoryType.Special:
                    particleColor = _specialColor;
                    break;
                default:
                    particleColor = _commonColor;
                    break;
            }

            _effectParticleSystem.startColor = particleColor;
        }

        private void ResetAllTriggers()
        {
            _magicChestAnimator.ResetTrigger(PEARL_CHEST_APPEAR_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(PEARL_CHEST_OPEN_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(HIDE_TRIGGER_NAME);
            _isChestClicked = false;
        }

        public void SetReadyToOpen(Sprite standPoseSprite, Texture2D flagTexture)
        {
            SetAvatar(standPoseSprite, flagTexture);

            StartCoroutine(ChestOpenTimeout());
        }

        public void SaveAvatarForClaim(Sprite standPoseSprite, Texture2D flagTexture)
        {
            _duplicateSprite = standPoseSprite;
            _duplicateFlag = flagTexture;
        }

        public void SetAvatarForClaim()
        {
            SetAvatar(_duplicateSprite, _duplicateFlag);
            // Shows the "new" tag whatever the IsNew value in the stored sequence data.
            SetNewTag(true);
        }

        private void SetAvatar(Sprite standPoseSprite, Texture2D flagTexture)
        {
            _avatarStandingRenderer.sprite = standPoseSprite;
            _avatarFlagRenderer.material.mainTexture = flagTexture;
        }

        public void Hide()
        {
            _magicChestAnimator.SetTrigger(HIDE_TRIGGER_NAME);
        }

        public void HideForDuplicate()
        {
            _magicChestAnimator.SetTrigger(HIDE_FOR_DUPLICATE_TRIGGER_NAME);
        }

        public void CancelSequence()
        {
            ResetAllTriggers();
            // Play jumps straight to the initial state. The triggers are reset first so that
            // pending ones don't move it on.
            _magicChestAnimator.Play(INITIAL_STATE_NAME);
        }

        public void OnChestClicked()
        {
            _isChestClicked = true;
        }

        private IEnumerator ChestOpenTimeout()
        {
            var timeoutTime = Time.unscaledTime + CHEST_OPEN_TIMOUT_SECS;

            // Exits on a click or once unscaled time passes the deadline, so a time scale of zero
            // doesn't stall it. A wait started at 10.0 opens the chest at 13.0 at the latest.
            while (!_isChestClicked && timeoutTime > Time.unscaledTime)
            {
                yield return null;
            }

            OpenChest();
        }

        private void OpenChest()
        {
            // Any chest type other than Avatar uses the wooden open trigger, unlike Appear, which
            // sets an appear trigger only for Avatar and Wooden.
            if (_sequenceData.ChestType == ChestType.Avatar)
            {
                _magicChestAnimator.SetTrigger(PEARL_CHEST_OPEN_TRIGGER_NAME);
            }
            else
            {
                _magicChestAnimator.SetTrigger(WOODEN_CHEST_OPEN_TRIGGER_NAME);
            }
        }
    }
}
