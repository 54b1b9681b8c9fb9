/*
 * Shows or hides a main-menu indicator by switching its own game object on or off.
 */
using PirateKings.GUI.MainMenu;
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuRepeirIndicator : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
        
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
