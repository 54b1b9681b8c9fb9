/*
 * On start, sets the Image on this object to the Android share icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    [RequireComponent(typeof(Button))]
    public class ShareIconPlatformDependentIcon : MonoBehaviour
    {
        [SerializeField] private Sprite _androidIcon;
        [SerializeField] private Sprite _iOsIcon;

        void Start()
        {
            var image = GetComponent<Image>();
            image.sprite = _androidIcon;
        }
    }
}
