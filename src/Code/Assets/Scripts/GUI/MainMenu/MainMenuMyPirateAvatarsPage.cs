/*
 * Backs the avatar-inventory page of the main menu. Setup and icon reloading are passed on to an
 * inventory displayer, and the player's current avatar is preselected on it. Name, stars and cash
 * are written into text labels. SelectedAvatarId is read from the displayer on each access, so it
 * always matches the displayer's current selection.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.GUI.MainMenu;
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuMyPirateAvatarsPage : MonoBehaviour
    {
        public string SelectedAvatarId { get { return _pirateAvatarsInventoryDisplayer.SelectedAvatarId; } }
        [SerializeField] private TextMeshProUGUI _playerNameText;
        [SerializeField] private TextMeshProUGUI _cashText;
        [SerializeField] private TextMeshProUGUI _starText;
        [SerializeField] private PirateAvatarInventoryDisplayer _pirateAvatarsInventoryDisplayer;
        [SerializeField] private MoreAvatarsBanner _moreAvatarsBanner;
        [SerializeField] private ScrollRect _avatarsScrollRect;
        
        public void Initialize()
        {
            _pirateAvatarsInventoryDisplayer.Initialize();
            // Runs after the displayer's own Initialize and preselects the avatar that the service
            // locator's inventory reports as current.
            _pirateAvatarsInventoryDisplayer.SetSelectedAvatarById(JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id);

            _moreAvatarsBanner.Initialize();
        }
        public void LoadIncorrectlyLoadedIcons()
        {
            _pirateAvatarsInventoryDisplayer.LoadIncorrectlyLoadedIcons();
        }

        public void SetPlayerName(string playerName)
        {
            _playerNameText.text = playerName;
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            // The N0 format groups thousands and drops decimals using the current culture, so
            // 12345 shows as 12,345 under an English culture.
            _starText.text = starsAmount.ToString("N0");
        }

        public void UpdatePlayerCash(long cashAmount)
        {
            _cashText.text = cashAmount.ToString("N0");
        }

        public void ResetScroll()
        {
            // A vertical normalized position of 1 is the top of the scroll content, so the list
            // shows its first rows.
            _avatarsScrollRect.verticalNormalizedPosition = 1;
        }
    }
}
