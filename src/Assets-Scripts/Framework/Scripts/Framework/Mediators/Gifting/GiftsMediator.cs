/*
 * Drives the gifts screen, which shows either a collect page or a send page. When enabled, it
 * hooks the top wood bar's button clicks and the gifting event bus. It then picks the first page
 * from whether new gifts are waiting and logs the screen open. When disabled, it unhooks both and
 * reports the screen closed on the bus. Every later page change goes through the SwitchContent
 * coroutine, and _giftsViewContentType holds the page most recently chosen.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Game.Events;
using PirateKings.Input;
using PirateKings.Managers.Gifting;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Gifting
{
    public class GiftsMediator : Mediator
    {
        /// <summary>
        /// Set before the switch coroutine starts, so it already names the target page while the
        /// hide and show animations are still running.
        /// </summary>
        private GiftsViewContentType _giftsViewContentType;
        /// <summary>
        /// Taken at the start of SwitchContent and released only at its end.
        /// </summary>
        private InputLockObject _inputLock;

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public GiftsView View { get; set; }

        [Inject]
        public IGiftingManager GiftingManager { get; set; }
        
        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public AudioManager AudioManager { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEventBus { get; set; }

        public override void OnEnabled()
        {
            base.OnEnabled();
            SubscribeToTopWoodBarEvents();
            SubscribeToGiftingEventBus();
            ShowView();
            AnalyticsManager.LogGiftScreenOpen();
            AnalyticsManager.SetNumOfGiftableFriends(GiftingManager.GetAllFriends());
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnSubscribeFromTopWoodBarEvents();
            UnSubscribeFromGiftingEventBus();
            // SendGiftsMediator listens for this report to clear its gift selection and reset its
            // page.
            GiftingEventBus.ReportGiftsScreenClosed();
        }

        private void ShowView()
        {
            // Collect is chosen only while the manager reports new gifts; otherwise the screen
            // opens on Send.
            _giftsViewContentType = GiftingManager.HasNewGifts.Value
                ? GiftsViewContentType.Collect
                : GiftsViewContentType.Send;
            View.SetContent(_giftsViewContentType);
            // SetContent has to run first so that the chosen page is the one that animates in.
            StartCoroutine(View.ShowContent());

            if (_giftsViewContentType == GiftsViewContentType.Collect)
            {
                // In Collect mode the wood bar toggle at the Send button's index is switched on;
                // in Send mode the toggles are left as they are.
                TopWoodBar.SetToggleButton((int) NonLeaderBoardWoodBarButtons.Send, true);
            }
        }

        private void SubscribeToTopWoodBarEvents()
        {
            // Removing before adding keeps a single subscription even if OnEnabled runs twice
            // without OnDisabled in between.
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += TopWoodBarButtonClicked;
        }

        private void TopWoodBarButtonClicked(int buttonId)
        {
            // The button id is cast straight to the page enum, so wood bar button ids must match
            // the GiftsViewContentType values.
            var selectedItem = (GiftsViewContentType) buttonId;
            // A click on the current page does nothing, and because the field changes before the
            // coroutine starts, a repeat click during the animation is also ignored.
            if (_giftsViewContentType != selectedItem)
            {
                _giftsViewContentType = selectedItem;
                StartCoroutine(SwitchContent(selectedItem));
            }
        }

        private IEnumerator SwitchContent(GiftsViewContentType contentType)
        {
            // Input stays locked for the whole hide, set and show sequence, so no click can start
            // another switch mid-animation.
            _inputLock = InputManager.LockInput(
                new InputLockRequest(InputMode.None, "Gifting Screen", "Gifting screen switch content", false)
            );
            AudioManager.PlayFX(AudioManager.SoundFXType.TopMenuChange, false);

            // The old page hides completely before SetContent swaps it, so the swap is never
            // visible.
            yield return View.HideContent(false);

            View.SetContent(contentType);
            yield return View.ShowContent();

            InputManager.UnlockInput(_inputLock);
        }

        private void OnGiftsSentAndShouldGoToClaimScreen()
        {
            // Unlike a wood bar click, there is no same-page check here, so the switch animation
            // runs even when Collect is already showing.
            _giftsViewContentType = GiftsViewContentType.Collect;
            TopWoodBar.SetToggleButton((int) NonLeaderBoardWoodBarButtons.Send, true);
            StartCoroutine(SwitchContent(_giftsViewContentType));
        }

        private void UnSubscribeFromTopWoodBarEvents()
        {
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
        }
        
        private void SubscribeToGiftingEventBus()
        {
            GiftingEventBus.GiftsSentAndShouldGoToClaimScreen += OnGiftsSentAndShouldGoToClaimScreen;
        }

        private void UnSubscribeFromGiftingEventBus()
        {
            GiftingEventBus.GiftsSentAndShouldGoToClaimScreen -= OnGiftsSentAndShouldGoToClaimScreen;
        }
    }
}
