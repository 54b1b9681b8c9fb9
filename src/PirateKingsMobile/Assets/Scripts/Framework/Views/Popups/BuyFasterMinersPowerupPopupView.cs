/*
 * Runs a popup that offers a faster-miners powerup for purchase. A controller fills it through the
 * setup methods: price and currency code as separate strings, the description text, and either the
 * sale ribbon with a discount or no ribbon. It then listens for PurchaseButtonClicked and for the
 * base CloseClicked that the close button raises.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class BuyFasterMinersPowerupPopupView : BasePopupView
    {
        #region Event related fields
        
        public event Action PurchaseButtonClicked;

        #endregion
        
        #region Scene configuration fields
        
        [SerializeField] private Text _explanationText;
        [SerializeField] private TextMeshProUGUI _powerupPriceText;
        [SerializeField] private TextMeshProUGUI _powerupPriceCurrencyCode;
        [SerializeField] private GameObject _saleRibbonGameObject;
        [SerializeField] private TextMeshProUGUI _discountAmountTmText;
        
        #endregion

        #region Methods to setup popup cotnent

        /// <summary>
        /// The percent sign is appended here, so callers pass only the number text: "30" shows as
        /// "30%". The ribbon stays active until SetNonSale hides it again.
        /// </summary>
        public void SetSale(string discountAmountPercentage)
        {
            _saleRibbonGameObject.SetActive(true);
            _discountAmountTmText.text = string.Format("{0}%", discountAmountPercentage);
        }

        public void SetNonSale()
        {
            _saleRibbonGameObject.SetActive(false);
        }

        public void SetPopupPrice(string price, string currency)
        {
            _powerupPriceText.text = price;
            _powerupPriceCurrencyCode.text = currency;
        }

        public void SetPopupDescription(string explanation)
        {
            _explanationText.text = explanation;
        }

        #endregion

        #region UGUI handlers

        public void OnClosePopupButtonClicked()
        {
            ReportCloseClicked();
        }

        public void OnPurchaseButtonClicked()
        {
            PurchaseButtonClicked.SafeInvoke();
        }

        #endregion
    }
}
