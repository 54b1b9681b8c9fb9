/*
 * Formats a duration in seconds as a short timer string of two units, showing days only past an
 * hour limit that defaults to 72.
 */
using System;
using UnityEngine;

namespace PirateKings.Framework.Helpers
{
	public static class TimersTimeDefaultFormatHelper
	{
        public static string GetFormatedTime(int durationInSeconds)
        {
            return GetFormattedTimeInternal(durationInSeconds, 72);
        }

        public static string GetFormatedTime(int durationInSeconds, int maxHoursToDisplay)
        {
            return GetFormattedTimeInternal(durationInSeconds, maxHoursToDisplay);
        }

        private static string GetFormattedTimeInternal(int durationInSeconds, int maxHoursToDisplay)
        {
            var formattedString = string.Empty;
            TimeSpan timeDataHolder = TimeSpan.FromSeconds(durationInSeconds);

            double hoursRemaining = Math.Floor(timeDataHolder.TotalHours);
            // Examples with the default of 72: 300000 s is 83 whole hours, so it prints 3d 11h;
            // 90061 s prints 25h 1m; 125 s prints 2m 5s; and 45 s prints 45s.
            if (hoursRemaining > maxHoursToDisplay)
            {
                formattedString = string.Format("{0}d {1}h", timeDataHolder.Days, timeDataHolder.Hours);
            }
            else if (hoursRemaining < 1 && timeDataHolder.Minutes >= 1)
            {
                formattedString = string.Format("{0}m {1}s", timeDataHolder.Minutes, timeDataHolder.Seconds);
            }
            else if (hoursRemaining < 1 && timeDataHolder.Minutes < 1)
            {
                formattedString = string.Format("{0}s", timeDataHolder.Seconds);
            }
            else if (hoursRemaining <= maxHoursToDisplay)
            {
                // This uses whole total hours rather than the Hours component, so 25 hours shows
                // as 25h instead of 1h.
                formattedString = string.Format("{0}h {1}m", Math.Floor(timeDataHolder.TotalHours), timeDataHolder.Minutes);
            }

            return formattedString;
		}
    }
}
