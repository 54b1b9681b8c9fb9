/*
 * Shows the player's name on the main menu's first page by writing the given string into a
 * serialized text label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuFirstPageController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _playerNameText;
        public void SetPlayerName(string playerName)
        {
            _playerNameText.text = playerName;
        }


    }
}
