/*
 * Picks the cash formatter for a format type: Max4Digits gets the short one, MillionsOnly the
 * medium one, and any other value falls back to short.
 */
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    public static class CashFormatterFactory
    {
        /// <summary>
        /// One instance of each is shared by all callers, which works because GetText keeps no
        /// state between calls.
        /// </summary>
        private static readonly CashFormatterShort CashFormatterShort = new CashFormatterShort();
        private static readonly CashFormatterMedium CashFormatterMedium = new CashFormatterMedium();

        public static ICashFormatter CreateCashFormatter(CashFormatType cashFormatType)
        {
            switch (cashFormatType)
            {
                case CashFormatType.Max4Digits:
                    return CashFormatterShort;

                case CashFormatType.MillionsOnly:
                    return CashFormatterMedium;

                default:
                    return CashFormatterShort;
            }
        }
    }
}
