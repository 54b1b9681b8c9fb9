/*
 * Measures two pre-login durations in seconds from Time.unscaledTime, which ignores time scale;
 * each start time must be set before its stamp call, or the default of 0 makes the result the time
 * since startup.
 */
using UnityEngine;

namespace PirateKings.Managers.Analytics
{

  public static class LoginTimeAnalyticsStampper
  {
    public static float LoadingStartTime { get; set; }

    public static float LoginButtonsShowStartTime { get; set; }

    public static float TotalPreloginLoadingSecs { get; set; }

    public static float TotalPreloginButtonsShowSecs { get; set; }

    public static void StampLoadingTime()
    {
      TotalPreloginLoadingSecs = Time.unscaledTime - LoadingStartTime;
    }


    public static void StampLoginButtonShowTime()
    {
      TotalPreloginButtonsShowSecs = Time.unscaledTime - LoginButtonsShowStartTime;
    }
  }
}
