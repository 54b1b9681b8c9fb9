/*
 * Drives the store bundle purchase animation for one to four items through an Animator.
 * PlayPurchasedAnimation checks the item count, picks the matching layout and items trigger, fills
 * the layout and fires the chest trigger. ShowPurchasedItems later fires the stored items trigger.
 * Each public sound method plays one configured effect through the audio manager. AnimationStart,
 * ChestOpen and End report progress, and End is relayed from a
 * SpecialOfferBundlePurchaseAnimationEnd behaviour on the animator.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Framework.Controllers.Store
{
    [RequireComponent(typeof(Animator))]
    public class BundlePurchasedAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of PlayPurchasedAnimation, after the chest trigger is set.
        /// </summary>
        public event Action AnimationStart;
        /// <summary>
        /// Raised by ShowPurchasedItems right after the items trigger is set.
        /// </summary>
        public event Action ChestOpen;
        /// <summary>
        /// Relayed from the animator's end-of-animation behaviour, and never raised if the animator
        /// has none.
        /// </summary>
        public event Action End;
        
        #region CONFIG
        
        private const string PLAY_ONE_ITEM_TRIGGER_NAME = "play_one_item_purchased";
        private const string PLAY_TWO_ITEMS_TRIGGER_NAME = "play_two_item_purchased";
        private const string PLAY_THREE_ITEMS_TRIGGER_NAME = "play_three_item_purchased";
        private const string PLAY_FOUR_ITEMS_TRIGGER_NAME = "play_four_item_purchased";
        
        private const string PLAY_CHEST_ANIMATION_TRIGGER_NAME = "play_chest_animation";
        
        [SerializeField] private StoreBundleItemsLayout _oneItemLayout;
        [SerializeField] private StoreBundleItemsLayout _twoItemsLayout;
        [SerializeField] private StoreBundleItemsLayout _threeItemsLayout;
        [SerializeField] private StoreBundleItemsLayout _fourItemsLayout;

        [SerializeField] private AudioManager.SoundFXType _chestAppearanceSound;
        [SerializeField] private AudioManager.SoundFXType _itemsCommingSound;
        [SerializeField] private AudioManager.SoundFXType _itemsDisappearPoofSound;
        [SerializeField] private AudioManager.SoundFXType _chestDisappearsWoopSound;
        #endregion
        
        private Animator _animator;
      
        /// <summary>
        /// Chosen by PlayPurchasedAnimation and fired later by ShowPurchasedItems; null until the
        /// first valid purchase.
        /// </summary>
        private string _playItemsAnimationTrigger;

        /// <summary>
        /// Both maps are keyed by item count minus one, so keys 0 through 3 cover one to four
        /// items.
        /// </summary>
        private IDictionary<int, StoreBundleItemsLayout> _itemsCountToLayout;
        private IDictionary<int, string> _itemsCountToTrigger;
        /// <summary>
        /// Layout of the last valid purchase. HidePurchasedItems reads it, so
        /// PlayPurchasedAnimation must have run first.
        /// </summary>
        private StoreBundleItemsLayout _currentLayout;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            
            var specialOfferAnimationEnd =
                _animator.GetBehaviour<SpecialOfferBundlePurchaseAnimationEnd>();

            if (specialOfferAnimationEnd != null)
            {
                // Removing the handler before adding it keeps it from being subscribed twice.
                specialOfferAnimationEnd.End -= OnPurchaseSpecialOfferAnimationEnd;
                specialOfferAnimationEnd.End += OnPurchaseSpecialOfferAnimationEnd;
            }

            _itemsCountToLayout = new Dictionary<int, StoreBundleItemsLayout>
            {
                { 0, _oneItemLayout },
                { 1, _twoItemsLayout },
                { 2, _threeItemsLayout },
                { 3, _fourItemsLayout }
            };

            _itemsCountToTrigger = new Dictionary<int, string>
            {
                { 0, PLAY_ONE_ITEM_TRIGGER_NAME },
                { 1, PLAY_TWO_ITEMS_TRIGGER_NAME },
                { 2, PLAY_THREE_ITEMS_TRIGGER_NAME },
                { 3, PLAY_FOUR_ITEMS_TRIGGER_NAME }
            };
        }

        private void OnDestroy()
        {
            // Detaches the handler so the animator behaviour no longer calls into this destroyed
            // component.
            var specialOfferAnimationEnd =
                _animator.GetBehaviour<SpecialOfferBundlePurchaseAnimationEnd>();

            if (specialOfferAnimationEnd != null)
            {
                specialOfferAnimationEnd.End -= OnPurchaseSpecialOfferAnimationEnd;
            }
        }

        private void OnPurchaseSpecialOfferAnimationEnd()
        {
            End.SafeInvoke();
        }

        public void PlayPurchasedAnimation(IList<BundleItem> parameters)
        {
            // Only one to four items are supported. Null, empty or longer lists are logged and
            // ignored, and no event is raised.
            if (parameters == null || parameters.Count == 0 || parameters.Count > 4)
            {
                Debugger.Log("Bundle purchase animation invalid parameters count", Debugger.LogLevelType.Log);
                return;
            }

            // For example, three items give key 2, which selects _threeItemsLayout and the
            // play_three_item_purchased trigger.
            _currentLayout = _itemsCountToLayout[parameters.Count - 1];
            _currentLayout.ConfigureLayout(parameters);

            // The items trigger is only stored here. The chest plays first, and the items wait for
            // ShowPurchasedItems.
            _playItemsAnimationTrigger = _itemsCountToTrigger[parameters.Count - 1];
            PlayChestAnimation();

            AnimationStart.SafeInvoke();
        }

        public void ShowPurchasedItems()
        {
            PlayItemsAnimation();
            ChestOpen.SafeInvoke();
        }

        public void HidePurchasedItems()
        {
            // Hides the items of the layout chosen by the last PlayPurchasedAnimation call.
            _currentLayout.HideAllItems();
        }

        private void PlayChestAnimation()
        {
            _animator.SetTrigger(PLAY_CHEST_ANIMATION_TRIGGER_NAME);
        }

        private void PlayItemsAnimation()
        {
            _animator.SetTrigger(_playItemsAnimationTrigger);
        }

        public void PlayChestAppearsSound()
        {
            JellyServiceLocator.AudioManager.PlayFX(_chestAppearanceSound);
        }

        public void PlayItemsCommingFromChestSound()
        {
            JellyServiceLocator.AudioManager.PlayFX(_itemsCommingSound);
        }

        public void PlayItemsDisappearSound()
        {
            JellyServiceLocator.AudioManager.PlayFX(_itemsDisappearPoofSound);
        }

        public void PlayChestDisappearSound()
        {
            JellyServiceLocator.AudioManager.PlayFX(_chestDisappearsWoopSound);
        }
    }
}
