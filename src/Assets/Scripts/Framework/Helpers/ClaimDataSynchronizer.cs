/*
 * Fills a claim progress bar view with gold data from the IslandCashCollector singleton, formatted
 * as dollar amounts with digit grouping.
 */
using PirateKings.GUI.Popups;

namespace PirateKings.Framework.Helpers
{
    public class ClaimDataSynchronizer
    {
        private readonly ClaimProgressBarView _view;

        public ClaimDataSynchronizer(ClaimProgressBarView view)
        {
            _view = view;
        }

        public void UpdateClaimBarData()
        {
            // This runs before any value is read, so the amount, percentage, rate and capacity
            // shown are all taken after this call.
            JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldData();

            UpdateGoldAmount(JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.CurrentGoldAmount);
            UpdateGolPercentage(JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPercentage);

            long rate = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GetTotalDailyGoldRate();
            // The rate, such as $1,200, is then placed into StringCollection.RateFormat; as with
            // the other amounts, the outer n0 has no effect on the already formatted string.
            string rateString = string.Format(StringCollection.RateFormat, string.Format("${0:n0}", rate.ToString("N0")));
            _view.SetGoldRate(rateString);

            long capacity = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GetGoldCapacity();
            string capacityString = string.Format("${0:n0}", capacity.ToString("N0"));
            _view.SetGoldCapacity(capacityString);
        }

        public void UpdateGoldAmount(long goldAmount)
        {
            string currentGoldAmountString = string.Format("${0:n0}", goldAmount.ToString("N0"));
            _view.SetCurrentGoldAmount(currentGoldAmountString);
        }

        /// <summary>
        /// The same percentage drives both the bar fill and the claim button state.
        /// </summary>
        public void UpdateGolPercentage(float percentage)
        {
            _view.SetGoldProgressPercentage(percentage);
            _view.UpdateClaimButtonState(percentage);
        }
    }
}
