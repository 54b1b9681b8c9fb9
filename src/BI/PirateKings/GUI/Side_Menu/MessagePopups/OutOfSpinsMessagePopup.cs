/*
 * Popup offering a spin package when the player lacks spins. Awake chooses the title from the
 * current spin count and leaves only the error text visible. InternalShow, once the shop is
 * initialized, reveals the offer, starts a once-per-second countdown, resolves the product ID from
 * the login response, logs analytics and fills the price and amount texts. It returns false when
 * the shop is not ready or the package is missing from the shop. Update spins the beams, and
 * closing passes the analytics data along.
 */
using System;
using MideRel;
using MideRel.Utils;
using PirateKings;
using PirateKings.Framework.Services;
using PirateKings.GUI.Side_Menu.MessagePopups;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Side_Menu.MessagePopups
{
    public class OutOfSpinsMessagePopup : AbstractMessagePopup
    {
        /// <summary>
        /// Formatted price followed by the currency code.
        /// </summary>
        private const string PRICE_BUTTON_FORMAT = "{0} {1}";
        
        /// <summary>
        /// Amount label, e.g. 5000 becomes "+5,000".
        /// </summary>
        private const string AMOUNT_TEXT = "+{0}";

        [SerializeField]
        private GameObject _icon;

        [SerializeField]
        private GameObject _beams;

        [SerializeField]
        private GameObject _purchaseContainer;

        [SerializeField]
        private GameObject _limitedOffer;

        [SerializeField]
        private Text _spinWaitTime;

        [SerializeField]
        private Text _errorText;

        [SerializeField]
        private Text _amount;

        [SerializeField]
        private Text _buttonText;

        [SerializeField]
        private Text _NoSpinsTitle;

        [SerializeField]
        private Text _NotEnoughSpinsTitle;

        /// <summary>
        /// Created in Awake, then given the item ID, trigger and bet multiplier before each open is
        /// logged, and passed again when the popup is closed.
        /// </summary>
        public AnalyticsPopupData _analyticsPopupData;

        [SerializeField]
        private float _beamRotationSpeed = 5f;

        protected override void Awake()
        {
            base.Awake();
            SetTitle();
            _errorText.gameObject.SetActive(true);
            _beams.SetActive(false);
            _purchaseContainer.SetActive(false);
            _limitedOffer.SetActive(false);
            _spinWaitTime.gameObject.SetActive(false);
            _amount.gameObject.SetActive(false);
            _icon.SetActive(false);
            _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.OutOfSpins, PopupTrigger.None, -1, string.Empty, AnalyticsManager.ExtraData.Empty);
        }

        protected override bool InternalShow(params object[] param)
        {
            if (JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit == false)
            {
                // Returning here, before any element is toggled, keeps the error layout set up in
                // Awake.
                return false;
            }
            _errorText.gameObject.SetActive(false);
            _beams.SetActive(true);
            _purchaseContainer.SetActive(true);
            _limitedOffer.SetActive(true);
            _spinWaitTime.gameObject.SetActive(true);
            _amount.gameObject.SetActive(true);
            _icon.SetActive(true);

            // Refreshes the wait text every second, starting immediately.
            InvokeRepeating("UpdateNextSpinTime", 0f, 1f);

            string dicItemId = GetShopProductsDicItemID();
            bool dicIsEmpty = JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic.Count == 0;
            bool dicMissingItemId = !JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic.ContainsKey(dicItemId);
            // A missing package logs a marketing failure and returns false; the elements switched
            // on above stay active.
            if (dicIsEmpty || dicMissingItemId)
            {
                var error = $"LoginResponse specified non existent out-of-spins package: [{dicItemId}]";
                CrashlyticsCustomLogsManager.LogFail(CrashlyticsCustomExceptionType.Marketing,"PackageNotFound",error);
                return false;
            }
            _analyticsPopupData.InAppItemId = dicItemId;
            int lastSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins;
            // More than zero spins counts as a buy trigger, zero or fewer as load-more.
            _analyticsPopupData.PopupTrigger = (lastSpins > 0 ? PopupTrigger.OutOfSpinsBuy : PopupTrigger.OutOfSpinsLoadMore);
            IWheelBetsController betsController = JellyServiceLocator.WheelBetsController;
            _analyticsPopupData.BetMultiplierUsed = betsController.CurrentBetMultiplier;
            AnalyticsManager.LogPopupOpened(_analyticsPopupData);

            ShopProduct shopProduct = JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic[dicItemId];
            _buttonText.text = string.Format(PRICE_BUTTON_FORMAT, JellySingletonHolder<ShopManager, ShopManager>.Instance.GetFormattedPrice(shopProduct.ID), JellySingletonHolder<ShopManager, ShopManager>.Instance.GetCurrencyCode(shopProduct.ID));
            PremiumItem premiumItem;
            // The amount text is set only when a matching premium item exists; otherwise it keeps
            // its previous text.
            if (JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.TryGetValue(dicItemId, out premiumItem))
            {
                _amount.text = string.Format(AMOUNT_TEXT, premiumItem.Amount.ToString("N0"));
            }
            return true;
        }

        /// <summary>
        /// Runs only in Awake, so the title reflects the spin count at that time.
        /// </summary>
        private void SetTitle()
        {
            int latestSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins;
            if (latestSpins <= 0)
            {
                _NoSpinsTitle.gameObject.SetActive(true);
                _NotEnoughSpinsTitle.gameObject.SetActive(false);
            }
            else
            {
                _NoSpinsTitle.gameObject.SetActive(false);
                _NotEnoughSpinsTitle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Starts from the first item of the default out-of-spins package and switches to a funnel
        /// item only when the funnel is enabled, funnel data exists and spins are zero or fewer;
        /// the funnel entry is picked by the index held in the trigger signal.
        /// </summary>
        private string GetShopProductsDicItemID()
        {
            LoginResponse rs = LoginResponseContainer.LoginResponse;
            OutOfSpinsFunnelComponentDataResponse[] funnels = rs.OutOfSpinsFunnelData;
            bool isFunnelEnabled = rs.Variables.is_out_of_spins_funnel_enabled;
            int latestSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins;
            bool noSpinsLeft = latestSpins <= 0;
            string defaultItemID = rs.OutOfSpinsPremiumPackage.Items[0].ID;
            string id = defaultItemID;

            if (isFunnelEnabled && funnels != null)
            {
                if (noSpinsLeft)
                {
                    OutOfSpinsTriggerFunnelSignal funnelSignal = JellyServiceLocator.GetSignal<OutOfSpinsTriggerFunnelSignal>();
                    id = funnels[funnelSignal.FunnelIndex].PremiumItemID;
                }
            }
            return id;
        }

        private void UpdateNextSpinTime()
        {
            TimeSpan nextSpinTime = JellySingletonHolder<GameManager, GameManager>.Instance.NextSpinTime;
            // Closes with a cancel reason once the Minutes component is 0 and Seconds is below 3,
            // e.g. 00:00:02; the text below is still updated in that call.
            if (nextSpinTime.Minutes == 0 && nextSpinTime.Seconds < 3)
            {
                Close(AnalyticsManager.ExtraData.PopupCanceled);
            }
            _spinWaitTime.text = string.Format(PirateKingStrings.SimpleTextPopup.OrWaitMinutesFormat, nextSpinTime.Minutes, nextSpinTime.Seconds);
        }

        protected void Update()
        {
            if (_beams.activeSelf)
            {
                // Rotates about Z by _beamRotationSpeed degrees per second, 5 by default, only
                // while the beams are active.
                _beams.transform.Rotate(0f, 0f, _beamRotationSpeed * Time.deltaTime);
            }
        }

        public override void CloseClicked()
        {
            // Reports the close to the gameplay event bus first, then records the closed action so
            // it goes out with the analytics data.
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            _analyticsPopupData.ActionTaken = AnalyticsManager.ExtraData.PopupClosed;
            Close(AnalyticsManager.ExtraData.PopupClosed, _analyticsPopupData);
        }
    }
}
