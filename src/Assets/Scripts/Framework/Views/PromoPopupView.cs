/*
 * Promotional popup that shows a content image and one configurable button: either a
 * custom-texture button, or a price button with an optional discount badge and old price. Awake
 * caches the animator, the button image and the RectTransforms, and ties the fade-in behaviour's
 * exit to ReportPopupShown. Show then reveals the content image and enables the animator. Button
 * clicks go out as ButtonClick, close clicks are reported to the base, and both buttons can be
 * locked or unlocked together.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    [RequireComponent(typeof(Animator))]
    public class PromoPopupView : BasePopupView
    {
        public event Action ButtonClick;
        
        [SerializeField] 
        protected UnityEngine.UI.Button _closeButton;

        [SerializeField]
        private Image _contentImage;

        [Header("Button Properties")] 
        [SerializeField]
        private UnityEngine.UI.Button _button;

        [SerializeField]
        private Text _priceText;

        [SerializeField]
        private Text _currencyText;

        [SerializeField]
        private Text _salePercentageText;

        [SerializeField]
        private Image _saleImage;

        [SerializeField]
        private Text _oldPriceText;

        [SerializeField]
        private GameObject _priceContainer;

        private Animator _animator;
        /// <summary>
        /// Image on _button, filled in Awake or lazily through DefaultButtonImage.
        /// </summary>
        private Image _defaultButtonImage;

        private RectTransform _closeButtonPosition;
        private RectTransform _popupButtonPosition;
        private RectTransform _contentImagePosition;


        protected override void Awake()
        {
            base.Awake();

            _animator = GetComponent<Animator>();

            // The fade-in state machine behaviour has to be on the controller; its exit event
            // reports the popup as shown.
            PopupFadeInBehaviour popupFadeInBehaviour = _animator.GetBehaviour<PopupFadeInBehaviour>();
            popupFadeInBehaviour.FadeInStateExit.AddListener(OnFadeInStateExit);

            // Cached so later layout calls avoid repeated GetComponent lookups.
            _defaultButtonImage = _button.GetComponent<Image>();
            _closeButtonPosition = _closeButton.GetComponent<RectTransform>();
            _popupButtonPosition = _button.GetComponent<RectTransform>();
            _contentImagePosition = _contentImage.GetComponent<RectTransform>();
        }

        public void DisableViewElements()
        {
            // Locks both buttons at once; EnableViewElements undoes it.
            _closeButton.interactable = false;
            _button.interactable = false;
        }

        public void EnableViewElements()
        {
            _closeButton.interactable = true;
            _button.interactable = true;
        }

        public void CloseClickHandler()
        {
            ReportCloseClicked();
        }

        public void ButtonClickHandler()
        {
            ButtonClick.SafeInvoke();
        }

        public void PositionPopupElements(Vector2 closeButtonPosition, Vector2 buttonPosition, Vector2 contentImagePosition)
        {
            // These are anchored positions, relative to each element's anchors, not screen
            // coordinates.
            _closeButtonPosition.anchoredPosition = closeButtonPosition;
            _popupButtonPosition.anchoredPosition = buttonPosition;
            _contentImagePosition.anchoredPosition = contentImagePosition;
        }

        public void SetContentImage(Texture2D contentImage)
        {
            // The sprite covers the whole texture, so a 512×256 texture gives a 512×256 rect. Its
            // pivot is copied from the image's RectTransform, and both use 0–1 normalized units.
            Vector2 imagePivot = _contentImage.rectTransform.pivot;
            _contentImage.sprite = Sprite.Create(contentImage,
                new Rect(0, 0, contentImage.width, contentImage.height), imagePivot);
        }

        public void DisplayCustomImageButton(Texture2D buttonTexture)
        {
            // A custom button replaces the price UI, so the price, the sale badge and the old
            // price are all hidden.
            _priceContainer.SetActive(false);
            _saleImage.gameObject.SetActive(false);
            _oldPriceText.gameObject.SetActive(false);

            // The pivot comes from the content image's RectTransform, not from the button's.
            Sprite buttonSprite = Sprite.Create(buttonTexture,
                new Rect(0, 0, buttonTexture.width, buttonTexture.height), _contentImage.rectTransform.pivot);
            DefaultButtonImage.sprite = buttonSprite;
            // Simple draws the sprite unsliced, and white removes any tint an earlier
            // DisplayDynamicButton set on the button.
            DefaultButtonImage.type = Image.Type.Simple;
            DefaultButtonImage.color = Color.white;
        }

        public void DisplayDynamicButton(Color? buttonColor, string formattedPrice, string currency)
        {
            // A null colour keeps the button's current colour, such as the prefab's.
            Color colorToDisplay = buttonColor ?? DefaultButtonImage.color;
            DefaultButtonImage.color = colorToDisplay;

            _priceContainer.gameObject.SetActive(true);
            _priceText.text = formattedPrice;
            _currencyText.text = currency;
        }

        public void SwitchNoButtonMode()
        {
            // Hides the whole button GameObject, not only its price parts.
            _button.gameObject.SetActive(false);
        }

        public void DisplayDiscountImage(Color? discountColor, string discountPercentAmount)
        {
            // As with the button, a null colour keeps the badge's current colour.
            Color colorToDisplay = discountColor ?? _saleImage.color;
            _saleImage.color = colorToDisplay;

            _saleImage.gameObject.SetActive(true);
            _salePercentageText.text = discountPercentAmount;
        }

        public void SetOldPrice(string oldPriceText)
        {
            _oldPriceText.text = oldPriceText;
            _oldPriceText.gameObject.SetActive(true);
        }

        public void Show()
        {
            _contentImage.gameObject.SetActive(true);
            // Enabling the Animator starts its default state; ReportPopupShown follows when the
            // fade-in state exits.
            AnimationController.enabled = true;
        }

        private void OnFadeInStateExit()
        {
            ReportPopupShown();
        }
        
        #region Properties

        /// <summary>
        /// Lazy lookup, so Show still finds the Animator if it is called before Awake has cached
        /// it.
        /// </summary>
        private Animator AnimationController
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        /// <summary>
        /// The same lazy lookup for the button's Image, which the button display methods use.
        /// </summary>
        private Image DefaultButtonImage
        {
            get
            {
                if (_defaultButtonImage == null)
                {
                    _defaultButtonImage = _button.GetComponent<Image>();
                }

                return _defaultButtonImage;
            }
        }

        #endregion
    }
}
