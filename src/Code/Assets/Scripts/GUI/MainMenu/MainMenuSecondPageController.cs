/*
 * Drives the main menu's second page, which holds the avatar-inventory view and the settings view.
 * Through these methods at most one of the two is active at a time. The switch methods turn one
 * view on and the other off, then record the choice in CurrentPageType. ClosePage hides both
 * views. Name, stars and cash updates, and the selected avatar id, are all passed through to the
 * avatar page.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuSecondPageController : MonoBehaviour
    {
        public string SelectedAvatarId { get { return _myPirateAvatarsPage.SelectedAvatarId; } }
        public MainMenuSecondPageType CurrentPageType { get; private set; }
        
        [SerializeField] private MainMenuMyPirateAvatarsPage _myPirateAvatarsPage;
        [SerializeField] private MainMenuSettingsPage _settingsPage;

        /// <summary>
        /// Initializes the avatar page first and then hides both views, so the second page begins
        /// with nothing shown.
        /// </summary>
        public void Start()
        {
            _myPirateAvatarsPage.Initialize();
            TurnOffPages();
        }

        private void TurnOffPages()
        {
            _settingsPage.gameObject.SetActive(false);
            _myPirateAvatarsPage.gameObject.SetActive(false);
        }

        public void SwitchToMyPirateAvatarsView()
        {
            _myPirateAvatarsPage.gameObject.SetActive(true);
            // Icons are reloaded and the scroll is reset each time this view opens, so it always
            // starts at the top of the list.
            _myPirateAvatarsPage.LoadIncorrectlyLoadedIcons();
            _myPirateAvatarsPage.ResetScroll();
            _settingsPage.gameObject.SetActive(false);
            CurrentPageType = MainMenuSecondPageType.MyPirateAvatars;
        }

        public void SwitchToSettingsView()
        {
            _myPirateAvatarsPage.gameObject.SetActive(false);
            _settingsPage.gameObject.SetActive(true);
            CurrentPageType = MainMenuSecondPageType.Settings;
        }

        public void ClosePage()
        {
            _myPirateAvatarsPage.gameObject.SetActive(false);
            _settingsPage.gameObject.SetActive(false);
            CurrentPageType = MainMenuSecondPageType.Closed;
        }

        public void SetPlayerName(string playerName)
        {
            _myPirateAvatarsPage.SetPlayerName(playerName);
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _myPirateAvatarsPage.UpdateStarsAmount(starsAmount);
        }

        public void UpdatePlayerCash(long cashAmount)
        {
            _myPirateAvatarsPage.UpdatePlayerCash(cashAmount);
        }
    }
}
