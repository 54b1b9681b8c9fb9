/*
 * Manages the claim-gifts panel: it creates one item per gift from a prefab under a list container
 * and tracks the items so ClearGiftData can destroy them all. It switches between loading, empty
 * and list layouts by toggling two placeholder objects. Closing stops the player resources status
 * bar before firing the close animation trigger, and the same stop runs when the object is
 * destroyed.
 */
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Framework.Views.Player;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views.Gifting
{
    [RequireComponent(typeof(Animator))]
    public class ClaimGiftsView : strange.extensions.mediation.impl.View
    {
        [SerializeField]
        private PlayerResourcesStatusBarView _statusBar;
        [SerializeField]
        private GameObject _giftForClaimItemPrefab;
        [SerializeField]
        private RectTransform _giftItemsListParentTransform;
        [SerializeField]
        private GameObject _loadingViewObject;
        [SerializeField]
        private GameObject _noGiftsViewObject;
        private Animator _rootAnimator;
        private const string CLOSE_CLAIM_GIFTS_VIEW_TRIGGER_NAME = "ContentClose";
        private IList<GameObject> _createdGiftsItems;
        private IList<GameObject> _shieldObjects;
        private IList<ParticleSystem> _shieldParticles;

        protected override void Awake()
        {
            base.Awake();
            _createdGiftsItems = new List<GameObject>();
            // RequireComponent ensures an Animator exists on this object, so Close can use the
            // cached reference.
            _rootAnimator = GetComponent<Animator>();
        }

        protected override void OnDestroy()
        {
            PlayerStatusStatusBar.ImmediateStop();
            base.OnDestroy();
        }

        public void ClearGiftData()
        {
            foreach (var giftItem in _createdGiftsItems)
            {
                Destroy(giftItem);
            }
            // Destroy is deferred to the end of the frame, but the list is emptied at once so
            // later AddGiftItem calls start a fresh set.
            _createdGiftsItems.Clear();
        }

        public void AddGiftItem(GiftData giftData)
        {
            var giftItemObject = Instantiate(_giftForClaimItemPrefab);
            var giftItem = giftItemObject.GetComponent<RectTransform>();
            // Passing false for worldPositionStays keeps the prefab's local layout values instead
            // of preserving its world position under the new parent.
            giftItem.SetParent(_giftItemsListParentTransform, false);
            
            var giftForClaimItemView = giftItemObject.GetComponent<GiftForClaimView>();
            giftForClaimItemView.SetGiftData(giftData);
            _createdGiftsItems.Add(giftItemObject);
        }

        public void SwitchToLoadingGiftsMode()
        {
            _loadingViewObject.SetActive(true);
            _noGiftsViewObject.SetActive(false);
        }

        public void SwitchToGiftsListMode()
        {
            // Hiding both placeholders leaves only the gift items visible.
            _loadingViewObject.SetActive(false);
            _noGiftsViewObject.SetActive(false);
        }

        public void SwitchToHasNoGiftsMode()
        {
            _loadingViewObject.SetActive(false);
            _noGiftsViewObject.SetActive(true);
        }

        public void Close()
        {
            PlayerStatusStatusBar.ImmediateStop();
            _rootAnimator.SetTrigger(CLOSE_CLAIM_GIFTS_VIEW_TRIGGER_NAME);
        }

        public PlayerResourcesStatusBarView PlayerStatusStatusBar
        {
            get { return _statusBar; }
        }
    }
}
