/*
 * Extension methods that turn a cash amount into text, either in a short K/M form or as the full
 * number with digit grouping.
 */
namespace PirateKings.Assets.Scripts.Framework.Helpers
{
    public static class CashAmountFormatHelper
    {
        private const string CASH_FORMAT_STRING = "{0:n0}";

        /// <summary>
        /// Examples: 999 gives 999, 2500 gives 2.5K, 2000 gives 2K because #.# drops a zero
        /// fraction, 12345 gives 12.3K, and 2500000 gives 2.5M.
        /// </summary>
        public static string GetStringForAmountKM(this long amount)
        {
            if (amount < 1000)
            {
                return amount.ToString();
            }
            else if (amount == 1000)
            {
                return "1K";
            }
            else if (amount < 10000)
            {
                float shortedVersion = amount / 1000f;
                string firtPart = shortedVersion.ToString("#.#") + "K";

                return firtPart;
            }
            else if (amount < 1000000)
            {
                return (amount / 1000f).ToString("##.#") + "K";
            }
            return (amount / 1000000f).ToString("##.#") + "M";
        }

        /// <summary>
        /// The outer n0 does nothing to a string argument, so the result is the N0 text, such as
        /// 1,234,567.
        /// </summary>
        public static string GetStringForAmountWithPeriod(this long amount)
        {
            return string.Format(CASH_FORMAT_STRING, amount.ToString("N0"));
        }
    }
}
