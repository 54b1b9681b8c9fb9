using System.Globalization;
using UnityEngine;

namespace MideRel.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static Color ToRgbColor(this string hex)
        {
            string digits = hex.TrimStart('#');
            byte alpha = digits.Length >= 8 ? ParseByte(digits, 6) : (byte)255;
            return new Color32(ParseByte(digits, 0), ParseByte(digits, 2), ParseByte(digits, 4), alpha);
        }

        private static byte ParseByte(string digits, int start)
        {
            return byte.Parse(digits.Substring(start, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
