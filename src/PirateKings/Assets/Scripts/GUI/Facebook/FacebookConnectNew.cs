/*
 * Fills three reward labels once on Start from the login response variables, using
 * PirateKingStrings format patterns, and ConnectToFB hands the connect request to GameManager with
 * the settings analytics tag. The login response has to be loaded before this component starts.
 */
using MideRel.Facebook;
using MideRel.Utils;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookConnectNew : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _spinRewardText;

        [SerializeField]
        private TextMeshProUGUI _cashRewardText;

        [SerializeField]
        private TextMeshProUGUI _starRewardText;

        private void Start()
        {
            UpdateText();
        }

        public void ConnectToFB()
        {
            JellySingletonHolder<GameManager, GameManager>.Instance.ConnectToFacebook(AnalyticsManager.ExtraData.SettingsFbConnect);
        }

        private void UpdateText()
        {
            // The spin bonus uses plain ToString, so it gets no digit grouping.
            string spinString = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
            // "N0" adds group separators and no decimals; for example, 25000 becomes "25,000" in a
            // culture that groups with commas.
            string cashString = LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0");
            string starsString = LoginResponseContainer.LoginResponse.Variables.fb_connect_rank_point_bonus.ToString("N0");

            _spinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetSpinsFormat, spinString);
            // The stars label is filled from the rank point bonus.
            _starRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetStarsFormat, starsString);
            _cashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetCashFormat, cashString);
        }
    }
}
