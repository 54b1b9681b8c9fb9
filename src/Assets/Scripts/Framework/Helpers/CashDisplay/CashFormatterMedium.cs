/*
 * Formats cash with an M suffix from one million up, and with plain digit grouping below that.
 */
using System;

namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    public class CashFormatterMedium : ICashFormatter
    {
        public string GetText(long number)
        {
            // From one billion up, digits below the sixth significant one are cut off. For
            // example, 1,234,567,890 has a Log10 of about 9.09 and a Divider of 10^4, so it
            // becomes 1,234,560,000 and prints 1,234.56M.
            if (number >= 1000000000) // 1bn and above
            {
                long Divider = (long)Math.Pow(10, (int)Math.Max(0, Math.Log10((double)number) - 5));
                number = number / Divider * Divider;

                if (number / 1000000.0 % 100 > 0)
                {
                    return (number / 1000000.0).ToString("#,0.###") + "M";
                }
                else
                {
                    return (number / 1000000.0).ToString("#,0.##") + "M";
                }
            }
            else if (number >= 1000000) // 1 million and above
            {
                // Here four significant digits are kept: 1,234,567 uses a Divider of 1000, becomes
                // 1,234,000 and prints 1.234M.
                long Divider = (long)Math.Pow(10, (int)Math.Max(0, Math.Log10((double)number) - 3));
                number = number / Divider * Divider;

                if (number % 100000 > 0)
                {
                    return (number / (double)1000000).ToString("0.###") + "M";
                }
                else
                {
                    return (number / (double)1000000).ToString("0.##") + "M";
                }
            }
            else // simple number displayed
            {
                return number.ToString("#,0");
            }
        }
    }
}
