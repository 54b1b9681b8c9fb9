/*
 * Presents one store row for a timed powerup: its name, description, icon and duration, and a
 * price with an optional sale badge. The row switches between a buy state and a running state, in
 * which a stopwatch and a duration clock count down and the background sprite changes.
 * SetItemPrice records whether a sale applies, so that StopPowerup can restore the sale badge
 * later.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.Helpers;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups
{
    public class PowerupStoreItemView : View
    {
        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        private TextMeshProUGUI _description;

        [SerializeField]
        private TextMeshProUGUI _price;

        [SerializeField]
        private TextMeshProUGUI _durationText;

        [SerializeField]
        private GameObject _duration;

        [SerializeField]
        private GameObject _timer;

        [SerializeField]
        private GameObject _buyButton;

        [SerializeField]
        private StopWatch _stopWatch;

        [SerializeField]
        private Image _background;

        [SerializeField]
        private Sprite _activeBgImage;

        [SerializeField]
        private Sprite _disabledBgImage;

        [SerializeField]
        private DurationClock _clock;

        [SerializeField]
        private GameObject _sale;

        [SerializeField]
        private TextMeshProUGUI _discountText;

        [SerializeField]
        private TextMeshProUGUI _oldPrice;

        [SerializeField]
        private GameObject _oldPriceContainer;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TextMeshProUGUI _currency;

        [SerializeField]
        private TextMeshProUGUI _oldPriceCurrency;

        /// <summary>
        /// Set by SetItemPrice and read back by StopPowerup; it stays false until a price with a
        /// discount is applied.
        /// </summary>
        private bool _isSale;

        public PowerupType PowerupType { get; set; }

        public event Action BuyButtonClicked;

        public GameObject Icon => _icon.gameObject;

        public void SetView(TimedPowerup powerupData, Sprite icon)
        {
            _name.text = powerupData.Name;
            _description.text = powerupData.Description;
            _icon.sprite = icon;
            // The duration is formatted by the shared timer helper from a count of seconds.
            _durationText.text = TimersTimeDefaultFormatHelper.GetFormatedTime(powerupData.DurationInSeconds);
        }

        public void BuyButtonClickedHandler()
        {
            BuyButtonClicked.SafeInvoke();
        }

        public void StopPowerup()
        {
            // Returns the row to its buy state and stops both timers. The sale badge reappears
            // only if the last price had a discount.
            _timer.SetActive(false);
            _buyButton.SetActive(true);
            if (_sale != null)
            {
                _sale.SetActive(_isSale);
            }

            _stopWatch.Stop();
            _clock.Stop();
            _duration.gameObject.SetActive(true);
            _background.sprite = _disabledBgImage;
        }

        public void StartPowerup(int remainingSeconds, int totalDuration)
        {
            // remainingSeconds drives both timers, and the clock also receives totalDuration. The
            // sale badge is hidden while the powerup runs.
            _stopWatch.StartTimer(remainingSeconds);
            _clock.StartTimer(remainingSeconds, totalDuration);
            _timer.SetActive(true);
            _buyButton.SetActive(false);
            _sale.SetActive(false);
            _duration.gameObject.SetActive(false);
            _background.sprite = _activeBgImage;
        }

        public void SetItemPrice(string price, string currency, PremiumItem item)
        {
            // If any argument or the price label is null, the method returns and leaves the
            // earlier values on screen.
            if (_price == null || price == null || currency == null || item == null)
            {
                return;
            }

            _price.text = price;
            _currency.text = currency;

            // Any discount above zero counts as a sale. For example, a discount of 25 with an old
            // price of 1000 shows "25%" and "1,000" (N0 groups digits by the current culture).
            _isSale = item.ItemDiscountAmount > 0;

            _sale.SetActive(_isSale);
            _oldPriceContainer.SetActive(_isSale);

            if (_isSale)
            {
                _discountText.text = string.Format("{0}%", item.ItemDiscountAmount.ToString("N0"));
                _oldPrice.text = item.OldItemPrice.ToString("N0");
                _oldPriceCurrency.text = currency;
            }
        }
    }
}
