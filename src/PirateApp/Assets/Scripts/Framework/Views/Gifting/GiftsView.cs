/*
 * Hosts a top-wood-bar panel that shows one of two child screens, send or collect, each built from
 * its prefab on first use and parented under this view. SetContent picks the cached animator for
 * the requested type, or creates it, activates it and makes it the current content animator.
 * HideContent and ShowContent then drive that animator. SetContent must run before either
 * coroutine, because _contentAnimator is only assigned there. The tab buttons are built once in
 * Awake with the send tab pressed, and disabling the view deactivates whichever child screens
 * exist.
 */
#region

using System.Collections;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    public class GiftsView : View, ITopWoodBarContent
    {
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";

        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        [SerializeField]
        private Sprite _woodBarGiftIcon;

        [SerializeField]
        private GameObject _sendGiftsPrefab;

        [SerializeField]
        private GameObject _collectGiftsPrefab;

        /// <summary>
        /// Cached instances of the two child screens; each stays null until SetContent first asks
        /// for its type, and is reused afterwards.
        /// </summary>
        private Animator _sendGifts;

        private Animator _collectGifts;

        /// <summary>
        /// The child screen last chosen by SetContent; the show and hide coroutines animate this
        /// one, not this view's own animator.
        /// </summary>
        private Animator _contentAnimator;
        
        public Sprite TopWoodBarIcon
        {
            get { return _woodBarGiftIcon; }
        }

        public List<TopWoodBarButtonData> Buttons { get; private set; }

        #region Unity Functions

        protected override void Awake()
        {
            base.Awake();
            SetWoodBarButtons();
        }

        /// <summary>
        /// Child screens are deactivated rather than destroyed, so the next SetContent reuses them
        /// and only re-enables the requested one.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (_sendGifts != null)
            {
                _sendGifts.gameObject.SetActive(false);
            }

            if (_collectGifts != null)
            {
                _collectGifts.gameObject.SetActive(false);
            }
        }

        #endregion

        private void SetWoodBarButtons()
        {
            Buttons = new List<TopWoodBarButtonData>()
            {
                new TopWoodBarButtonData() {IsPressed = true, Text = "SEND"},
                new TopWoodBarButtonData() {IsPressed = false, Text = "MY GIFTS"}
            };
        }

        /// <summary>
        /// Waits one frame after setting the trigger so the animator has had an update to act on
        /// it, then waits the current state's clip length before deactivating. Only the child
        /// screen is deactivated, not this view; stayActive true leaves it active.
        /// </summary>
        public IEnumerator HideContent(bool stayActive = false)
        {
            _contentAnimator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
            _contentAnimator.gameObject.SetActive(stayActive);
        }

        /// <summary>
        /// Activates this view first so the content animator can run, then waits out the open clip
        /// the same way HideContent waits out the close clip.
        /// </summary>
        public IEnumerator ShowContent()
        {
            gameObject.SetActive(true);
            _contentAnimator.SetTrigger(CONTENT_OPEN_STATE_NAME);
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
        }

        public void SetContent(GiftsViewContentType contentType)
        {
            Animator content = null;
            switch (contentType)
            {
                case GiftsViewContentType.Send:
                    content = _sendGifts;
                    break;
                case GiftsViewContentType.Collect:
                    content = _collectGifts;
                    break;
            }

            // Nothing cached yet for this type: create it and keep its local layout by parenting
            // with worldPositionStays false.
            if (content == null)
            {
                content = SetContentAnimator(contentType);
                content.transform.SetParent(transform, false);
            }

            content.gameObject.SetActive(true);
            _contentAnimator = content;
        }

        private Animator SetContentAnimator(GiftsViewContentType contentType)
        {
            switch (contentType)
            {
                case GiftsViewContentType.Send:
                    _sendGifts = Instantiate(_sendGiftsPrefab).GetComponent<Animator>();
                    return _sendGifts;
                case GiftsViewContentType.Collect:
                    _collectGifts = Instantiate(_collectGiftsPrefab).GetComponent<Animator>();
                    return _collectGifts;
                default:
                    return null;
            }
        }
    }
}
