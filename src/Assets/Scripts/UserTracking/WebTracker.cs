/*
 * Maps app-open and plain events onto SendTrackingEvent with an empty value string, sending app
 * open under the name Launch.
 */
using UnityEngine;
using PirateKings.Managers.Analytics;

public class WebTracker: UserTrackerBase
{
  public WebTracker()
  {
  }

  protected override void SendAppOpenEvent()
  {
    SendTrackingEvent(UserTrackingEventType.Launch.ToString(), string.Empty);
  }

  protected override void SendEvent(string eventName)
  {
    SendTrackingEvent(eventName, string.Empty);
  }

  protected override void GetTrackingData()
  {
  }

  private static void SendTrackingEvent(string eventname, string valuestr, string currency = "")
  {
  }
}
