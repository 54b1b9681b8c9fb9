/*
 * Popup that shows a wheel bet multiplier. Its unlock and close buttons both only report a close
 * to the popup base.
 */
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    public class NewWheelBetMultiplierPopupView : BasePopupView 
    {
        [SerializeField] 
        private TextMeshProUGUI _multiplierText;
        
        public void SetMultiplier(int multiplier)
        {
            // The multiplier goes after an "x", so 5 is shown as "x5".
            _multiplierText.text = string.Format("x{0}", multiplier);
        }

        public void OnUnlockButtonClicked()
        {
            ReportCloseClicked();
        }

        public void OnCloseButtonClicked()
        {
            ReportCloseClicked();
        }
    }
}
