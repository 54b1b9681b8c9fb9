/*
 * Shows a triggered purchase offer for either cash or spins. SetupView fills the message, price
 * and currency, turns on the container for the purchase type and writes the formatted amount into
 * that container's label. The purchase button raises PurchaseButtonPressed, and the close button
 * passes closing to the base popup.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// The class TriggeredPromoPopupView represents the window with a specific PopupScreen.
    /// </summary>
    public class TriggeredPromoPopupView : BasePopupView
    {
        /// <summary>
        /// Adds a leading plus sign and groups digits with no decimals, so 25000 becomes "+25,000"
        /// under a culture that uses commas.
        /// </summary>
        private const string AMOUNT_FORMAT = "+{0:N0}";

        //Popup Actions
        public event Action PurchaseButtonPressed;

        [SerializeField] private TextMeshProUGUI _messageTextUgui;
        [SerializeField] private TextMeshProUGUI _priceTextUgui;
        [SerializeField] private TextMeshProUGUI _priceCurrencyTextUgui;

        [SerializeField] private GameObject _cashContainer;
        [SerializeField] private TextMeshProUGUI _cashAmountTextUgui;
        
        [SerializeField] private GameObject _spinsContainer;
        [SerializeField] private TextMeshProUGUI _spinsAmountTextUgui;
        
        
        public void SetupView(string messageText, string priceStr, string currency, long amount, InAppType inAppType)
        {
            SetMessageText(messageText);
            SetPriceButton(priceStr, currency);
            EnableContainersByType(inAppType);
            SetAmountByType(amount, inAppType);
        }

        private void SetMessageText(string messageText)
        {
            // A null or empty message keeps whatever text the label already holds.
            if (String.IsNullOrEmpty(messageText))
            {
                return;
            }

            _messageTextUgui.text = messageText;
        }
        
        private void SetPriceButton(string priceStr, string currency)
        {
            _priceTextUgui.text = priceStr;
            _priceCurrencyTextUgui.text = currency;
        }

        /// <summary>
        /// Only Cash and Spins are handled. Any other type leaves both containers as they were.
        /// </summary>
        private void EnableContainersByType(InAppType inAppType)
        {
            switch (inAppType)
            {
                case InAppType.Cash:
                    _cashContainer.SetActive(true);
                    _spinsContainer.SetActive(false);
                    break;
                case InAppType.Spins:
                    _cashContainer.SetActive(false);
                    _spinsContainer.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// The amount is written only to the label of the matching type. For any other type, the
        /// formatted string is not shown anywhere.
        /// </summary>
        private void SetAmountByType(long amount, InAppType inAppType)
        {
            var amountStr = string.Format(AMOUNT_FORMAT, amount);
            switch (inAppType)
            {
                case InAppType.Cash:
                    _cashAmountTextUgui.text = amountStr;
                    break;
                case InAppType.Spins:
                    _spinsAmountTextUgui.text = amountStr;
                    break;
            }
        }
        
        //View Methods

        public void OnCloseButton()
        {
            ReportCloseClicked();
        }

        public void OnPurchaseButton()
        {
            PurchaseButtonPressed.SafeInvoke();
        }
    }
}
