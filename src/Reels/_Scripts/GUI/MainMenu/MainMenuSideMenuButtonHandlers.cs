/*
 * Handles clicks on the main menu side menu and the back input while it is open. The toggle
 * handler opens or closes the menu through the controller and registers OnEscape with the Android
 * back input only while the menu is open, removing it on close and in OnDestroy. Most item
 * handlers go through CloseSideMenu with a callback that starts the target screen (a transition,
 * popup, store or news) once the close finishes. Settings and My Pirates instead open a second
 * page on the controller, and OnEscape uses the controller's state to close either the side menu
 * or that page.
 */
using System;

using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.ShareGame;
using I2.Loc;
using PirateKings.Managers.Analytics;
using UnityEngine;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using System.Linq;
using IAP = PirateKings.Managers.Analytics.PremiumStoreAnalytics;
using PirateKings.Framework.DataTypes;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuSideMenuButtonHandlers : MonoBehaviour
    {
        [SerializeField]
        private MainMenuController _mainMenuController;

        private const string TRACELOG_MY_PIRATE_MENU_OPENED = "My Pirate Menu opened from {0}";
        private const string TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BUTTON = "button";
        private const string TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BANNER = "banner";

        /// <summary>
        /// Returns true when the back press was handled here and false for every state that is not
        /// an open menu or an open second page.
        /// </summary>
        private bool OnEscape()
        {
            bool isEscapeUsed = true;

            switch(_mainMenuController.CurrentState)
            {
                case MainMenuState.SideMenuOpened:
                    // Reuses the toggle, which closes the menu and also removes this handler from
                    // the back input.
                    OnSlideRightSideMenuClick();
                    break;

                case MainMenuState.SettingsOpened:
                case MainMenuState.MyPirateAvatarsOpened:
                    CoroutineService.StartCoroutine(_mainMenuController.CloseSecondPage());
                    break;

                case MainMenuState.Closed:
                case MainMenuState.BeginClose:
                case MainMenuState.TabHidden:
                default:
                    isEscapeUsed = false;
                    break;
            }

            return isEscapeUsed;
        }

        public void OnSlideRightSideMenuClick()
        {
            
            // The click sound plays before the branch, so both opening and closing make it.
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick, false, 0.0f, 1.0f);

            if(_mainMenuController.IsMenuOpened)
            {
                _mainMenuController.CloseSideMenu();
                // Adding on open and removing on close keeps OnEscape attached only while the menu
                // is open.
                AndroidInput.OnCloseMenu -= OnEscape;
            }
            else
            {
                _mainMenuController.OpenSideMenu();
                AndroidInput.OnCloseMenu += OnEscape;
            }
        }

        #region Side Menu
        public void OnPlayButtonClick()
        {
            // Passes true for onTransition, then transitions to the Wheel state once the close
            // ends.
            CloseSideMenu(true,()=>{
                  CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
              });
        
            
        }
        public void OnIslandViewButtonClick()
        {
            // One of the few handlers that passes false for onTransition; the transition to
            // MyIslandView runs in the callback.
            CloseSideMenu(false,() =>
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView));
            });
        }
        public void OnMyIslandsButtonClick()
        {
            CloseSideMenu(true,() =>
            {
                OpenIslandsMap();
            });
        }
        public void OnShopButtonClick()
        {
            // Equivalent to CurrentState != MyIslandView: false when the island view is already
            // showing, true from any other state.
            var onTransition = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView ? false : true;

            CloseSideMenu(onTransition,() =>
            {
                OpenIslandShop();
            });
        }
        public void OnNewsButtonClick()
        {
            CloseSideMenu(true,() =>
            {
                OpenNews();
            });
        }
        public void OnLeaderboardsButtonClick()
        {
            CloseSideMenu(true, () =>
            {
                OpenLeaderboards();
            }); 
        }
        public void OnBuyCashSpinsButtonClick()
        {
            CloseSideMenu(true, () =>
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.Menu,
                    IAP.OpenStoreButton.MenuButton.ToString(), null));
            });
        }
        public void OnDailyBonusButtonClick()
        {
            CloseSideMenu(true, () =>
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.MenuButton, null));
            });
        }
        public void OnInviteFriendsButtonClick()
        {
            CloseSideMenu(false,() =>
            {
                ShowInvitePopup();
            });
            
        }
        /// <summary>
        /// Settings and My Pirates do not close the side menu; the controller opens a second page
        /// on top of it.
        /// </summary>
        public void OnSettingsButtonClick()
        {
            _mainMenuController.OpenSettingsMenu();
        }

        public void OnMyPiratesButtonClick()
        {
            TraceLogOpenMyPirateMenu(TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BUTTON);
            _mainMenuController.OpenMyPiratesMenu();
        }

        public void OnMyPiratesBannerClick()
        {
            TraceLogOpenMyPirateMenu(TRACELOG_MY_PIRATE_MENU_CLICK_SOURCE_BANNER);
            _mainMenuController.OpenMyPiratesMenu();
        }

        public void OnSpinPremiumStoreClick()
        {
            CloseSideMenu(true,()=>{
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSpinPremiumStore(IAP.OpenStoreButton.MenuSpins.ToString());
            });
        }

        public void OnCashPremiumStoreClick()
        {
            CloseSideMenu(true,()=>{
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowCashPremiumStore(PirateKings.Managers.Analytics.PremiumStoreAnalytics.OpenStoreButton.MenuCash.ToString());
            });
        }

        public void OnGetFreeSpinsOfferWallClick()
        {
            // Opens the offer wall directly with the "Menu" placement string, leaving the side
            // menu as it is.
            MideRel.JellyServiceLocator.IncentiveManager.ShowOfferWall("Menu");
        }
        public void OnShareGameClick()
        {
            ShareGameSignal shareGameSignal = MideRel.JellyServiceLocator.GetSignal<ShareGameSignal>();

            // The event source is set on the shared signal before Dispatch, so listeners read
            // MainMenuClick.
            shareGameSignal.ShareGameEvent = ShareGameEvent.MainMenuClick;
            shareGameSignal.Dispatch();
        }
        #endregion

        #region TransitionStates
        private void OpenIslandsMap()
        {
            // When the cash collector is enabled and locked, opening the map records that the
            // locked-islands notice was seen, so this flag is written at most once.
            if (JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled &&
                 JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked &&
                 !SaveManager.SawLockedIslandsNotification)
            {
                SaveManager.SawLockedIslandsNotification = true;
            }

            // The transition and the map popup are started as two separate coroutines and run side
            // by side; the popup does not wait for the transition to finish.
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));

            CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.Show(false, -1f));
        }

        private void OpenIslandShop()
        {
            // Once the max island is finished, the island view opens without the shop's SlideOpen
            // step.
            if (JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishMaxIsland)
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView));
                return;
            }

            // Passes the island shop's SlideOpen as the third argument, alongside the MyIslandView
            // target.
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None, MideRel.JellyServiceLocator.IslandShop.SlideOpen));
        }

        private void OpenNews()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
            CoroutineService.StartCoroutine(JellySingletonHolder<NewsMenu, NewsMenu>.Instance.Show());
        }
        private void OpenLeaderboards()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager,TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
            // Shows the top bar in leaderboard mode with an empty string as its second argument,
            // after starting the Wheel transition.
            MideRel.JellyServiceLocator.GameplayContext.GetInstance<ITopWoodBar>().Show(TopWoodBarContentType.Leaderboard,string.Empty);
           
        }
        #endregion

        /// <summary>
        /// When the menu is already closed nothing happens, and the callback is not run either, so
        /// a handler's target screen only opens from an open menu.
        /// </summary>
        private void CloseSideMenu(bool onTransition = false, Action closeEndCallback = null)
        {
            if(_mainMenuController.IsMenuOpened)
            {
                _mainMenuController.CloseSideMenu(onTransition, closeEndCallback);
            }
        }

        private void ShowInvitePopup()
        {
            MideRel.JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.InviteMaties);

            AnalyticsManager.LogMatiesInviteScreenOpen(InviteMatiesSource.Menu);
        }

        private void OnDestroy()
        {
            // Removing a delegate that is not attached has no effect, so this is harmless when the
            // menu was never opened.
            AndroidInput.OnCloseMenu -= OnEscape;
        }

        private void TraceLogOpenMyPirateMenu(string clickSource)
        {
            // For a banner click this writes "My Pirate Menu opened from banner" under the "Main"
            // category.
            string entry = string.Format(TRACELOG_MY_PIRATE_MENU_OPENED, clickSource);

            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(entry, "Main");
        }

        /// <summary>
        /// Resolved from the service locator on every access, with no caching.
        /// </summary>
        private AndroidInputManager AndroidInput
        {
            get { return MideRel.JellyServiceLocator.AndroidInput; }
        }

        private PirateKings.Framework.Services.ICoroutineService CoroutineService
        {
            get { return MideRel.JellyServiceLocator.CoroutineService; }
        }
    }
}
