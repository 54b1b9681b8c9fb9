/*
 * Fills a statistics popup with one player's totals. ApplyStatistics copies each field of a
 * Statistics object into its own serialized Text label, and the close handler passes closing to
 * the base popup. Money sums are shown with a dollar sign and digit grouping, and counts are shown
 * as plain integers. The labels are assigned in the Inspector, and nothing here reads them back or
 * keeps the statistics object after the call.
 */
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class StatisticsPopupView : BasePopupView
    {
        [SerializeField]
        private GameObject _scrollbar;
        [SerializeField]
        private GameObject _scrollViewRect;

        [SerializeField]
        private Text _globalCashSumText;

        [SerializeField]
        private Text _attacksBlockedText;
        [SerializeField]
        private Text _attacksDamagedText;
        [SerializeField]
        private Text _attacksDestroyedText;
        [SerializeField]
        private Text _friendsAttackedAmountText;
        [SerializeField]
        private Text _damageCausedSumText;

        [SerializeField]
        private Text _defendsBlockedText;
        [SerializeField]
        private Text _defendsDamagedText;
        [SerializeField]
        private Text _defendsDestroyedText;
        [SerializeField]
        private Text _timesStolenText;
        [SerializeField]
        private Text _foundCashKingText;
        [SerializeField]
        private Text _cashStolenSumText;

        [SerializeField]
        private Text _timesStolenFromText;
        [SerializeField]
        private Text _cashStolenFromSumText;

        [SerializeField]
        private Text _totalSlotSpinsText;
        [SerializeField]
        private Text _cashFromSlotSumText;

        [SerializeField]
        private Text _timesChestUnlockedText;
        [SerializeField]
        private Text _cashFromChestSumText;

        /// <summary>
        /// Overwrites every label on each call, so calling it again with newer statistics fully
        /// refreshes the popup. Attack and defend results come from nested Attacks and Defends
        /// objects, and the other values come straight from the statistics object.
        /// </summary>
        public void ApplyStatistics(Statistics gameStatistics)
        {
            // N0 groups digits with no decimals using the current culture, so a sum of 1234567
            // shows as "$1,234,567" where the separator is a comma.
            _globalCashSumText.text = $"${gameStatistics.GlobalCashSum.ToString("N0")}";

            // Counts use plain ToString, so they have no dollar sign and no grouping separators.
            _attacksBlockedText.text = gameStatistics.Attacks.Blocked.ToString();
            _attacksDamagedText.text = gameStatistics.Attacks.Damaged.ToString();
            _attacksDestroyedText.text = gameStatistics.Attacks.Destroyed.ToString();
            _friendsAttackedAmountText.text = gameStatistics.FriendsAttackedAmount.ToString();
            _damageCausedSumText.text = $"${gameStatistics.DamageCausedSum.ToString("N0")}";

            _defendsBlockedText.text = gameStatistics.Defends.Blocked.ToString();
            _defendsDamagedText.text = gameStatistics.Defends.Damaged.ToString();
            _defendsDestroyedText.text = gameStatistics.Defends.Destroyed.ToString();
            _timesStolenText.text = gameStatistics.TimesStolen.ToString();
            _foundCashKingText.text = gameStatistics.FoundCashKing.ToString();
            _cashStolenSumText.text = $"${gameStatistics.CashStolenSum.ToString("N0")}";

            _timesStolenFromText.text = gameStatistics.TimesStolenFrom.ToString();
            _cashStolenFromSumText.text = $"${gameStatistics.CashStolenFromSum.ToString("N0")}";

            _totalSlotSpinsText.text = gameStatistics.TotalSlotSpins.ToString();
            _cashFromSlotSumText.text = $"${gameStatistics.CashFromSlotSum.ToString("N0")}";

            _timesChestUnlockedText.text = gameStatistics.TimesChestUnlocked.ToString();
            _cashFromChestSumText.text = $"${gameStatistics.CashFromChestSum.ToString("N0")}";
        }
        
        /// <summary>
        /// Closing goes through the base popup's ReportCloseClicked rather than an event declared
        /// in this class.
        /// </summary>
        public void CloseButtonClickHandler()
        {
            ReportCloseClicked();
        }
    }
}
