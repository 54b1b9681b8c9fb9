/*
 * Formats cash to at most four significant digits, with a K, M or B suffix from ten thousand up.
 */
using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    public class CashFormatterShort : ICashFormatter
    {
        public string GetText(long number)
        {
            // Truncates to the first four digits: 12,345 gets a Divider of 10, becomes 12,340 and
            // prints 12.34K, while 9,999 keeps a Divider of 1 and prints 9,999.
            long Divider = (long)Math.Pow(10, (int)Math.Max(0, Math.Log10((double)number) - 3));
            number = number / Divider * Divider;

            if (number >= 1000000000) // 1 000 000 000 and above
            {
                return (number / (double)1000000000).ToString("0.###") + "B";
            }
            else if (number >= 1000000) // 1 000 000 and above
            {
                return (number / (double)1000000).ToString("0.###") + "M";
            }
            else if (number >= 10000) // 10 000 and above
            {
                return (number / (double)1000).ToString("0.###") + "K";
            }
            else
            {
                return number.ToString("#,0");
            }
        }
    }
}
