/*
 * Forwards game events to a single UserTrackerBase, which the constructor sets to an AppsFlyer
 * tracker. Every report method returns without doing anything when that tracker is null, and
 * otherwise calls the matching tracker method.
 */
using PirateKings.Framework.Services;

public class UserTrackingManager
{
  private const string USD_CURRENCY_CODE = "USD";
  private UserTrackerBase _userTracker;
  private bool _isInitialized;
  public float APPS_FLYER_TIMEOUT_SECONDS = 15f;

  public UserTrackingManager()
  {
    // The field is private and assigned only here, so every report method works on this one
    // instance.
    this._userTracker = new PirateKings.Framework.Services.AppsFlyerTracker();
  }


  public void ReportIslandFinish(int finishedIslandLevel)
  {
    if (this._userTracker == null)
      return;
    this._userTracker.ReportIslandFinish(finishedIslandLevel);
  }

  public void ReportFBConnect()
  {
    if (this._userTracker == null)
      return;
    this._userTracker.ReportFBConnect();
  }

  public void ReportSessionStart(string secretKey)
  {
    if (_userTracker == null)
    {
      return;
    }

    _userTracker.ReportSessionStart(secretKey);
  }

  public void ReportPirateBought()
  {
    if (this._userTracker == null)
      return;
    this._userTracker.ReportPirateBought();
  }

  /// <summary>
  /// The price travels as a string; this class neither parses nor validates it.
  /// </summary>
  public void ReportInAppPurchase(string price, string currencyCode)
  {
    if (_userTracker == null)
    {
      return;
    }

    _userTracker.ReportInAppPurchase(price, USD_CURRENCY_CODE);
  }

  public void ReportTutorialEnd()
  {
    if (_userTracker == null)
    {
      return;
    }

    _userTracker.ReportTutorialEnd();
  }

  public void ReportInviteSent(int numberOfInvites)
  {
    if (_userTracker == null)
    {
      return;
    }

    _userTracker.ReportInvitesSent(numberOfInvites);
  }

  public void ReportAppOpen()
  {
    if (_userTracker == null)
    {
      return;
    }

    _userTracker.ReportAppOpened();
  }
}
