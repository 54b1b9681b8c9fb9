using System;
using I2.Loc;

namespace PirateKings
{
    public static class Localization
    {
        /// <summary>
        /// Unity's Text draws left to right: in a right-to-left language a player's name is reversed to read correctly.
        /// </summary>
        public static string FixRightToLeft(string text)
        {
            if (string.IsNullOrEmpty(text) || !LocalizationManager.IsRight2Left)
            {
                return text;
            }

            char[] characters = text.ToCharArray();
            Array.Reverse(characters);
            return new string(characters);
        }
    }
}
