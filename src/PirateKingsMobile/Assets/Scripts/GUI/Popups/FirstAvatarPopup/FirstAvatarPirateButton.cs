/*
 * Drives a single avatar button that shows a sprite and a pressed look. Awake caches the Button
 * that RequireComponent ensures, and SetInteractable relies on it.
 */
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class FirstAvatarPirateButton : MonoBehaviour
    {
        [SerializeField] private Image _avatarImage;

        [SerializeField] private Image[] _buttonImages;

        private UnityEngine.UI.Button _button;

        protected void Awake()
        {
            _button = GetComponent<UnityEngine.UI.Button>();
        }

        public void Setup(Sprite avatarSprite)
        {
            _avatarImage.sprite = avatarSprite;
        }

        public void SetButtonState(bool isPressed)
        {
            // A pressed button is made non-interactable so the chosen avatar can't be clicked
            // again. Each image is then shown when pressed and hidden otherwise; a null or empty
            // array skips this step.
            SetInteractable(!isPressed);

            if (_buttonImages.IsNullOrEmpty())
            {
                return;
            }

            foreach (var buttonImage in _buttonImages)
            {
                buttonImage.gameObject.SetActive(isPressed);
            }
        }

        public void SetInteractable(bool isInteractable)
        {
            _button.interactable = isInteractable;
        }
    }
}
