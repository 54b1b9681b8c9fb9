/*
 * Reports user milestones such as app launch, island completion, purchases, tutorial end and
 * invites. Each public Report method sends its event to the Facebook service from
 * JellyServiceLocator and to one of the protected virtual hooks SendAppOpenEvent, SendEvent or
 * SendRichEvent. Those hooks do nothing here, so subclasses decide where tracking events go. Most
 * event names come from UserTrackingEventType through ToString, so renaming an enum member changes
 * the name that is sent.
 */
using System.Collections.Generic;
using MideRel;
using MideRel.Logs;

public class UserTrackerBase
{
	public enum UserTrackingEventType
	{
		Launch,
		FinishIsland,
		FBConnect,
		Sale,
		TutorialEnded,
		StartGame,
		PirateBought,
		InviteSent,
	}
	
	/// <summary>
	/// Parameter key under which ReportSessionStart passes its secret key to SendRichEvent.
	/// </summary>
	private const string SESSION_START_CKID_VALUE_KEY = "CKID"; 

	public UserTrackerBase()
	{
	}

	protected virtual void SendAppOpenEvent() {
	}

	protected virtual void SendEvent(string eventName) {
	}

	protected virtual void GetTrackingData() {
	}

	public void ReportAppOpened()
	{
		this.SendAppOpenEvent();
	}

	public void ReportFBConnect() 
	{
		this.SendRichEvent(UserTrackingEventType.FBConnect.ToString(), new Dictionary<string, string>() { });

		// Report Facebook event
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.FBConnect.ToString());
	}

	public void ReportInAppPurchase(string price, string currencyCode)
 	{
		// The rich event gets the raw price string, while the Facebook calls below parse it with
		// Convert.ToSingle in the current culture, which throws FormatException on non-numeric
		// text and gives 0 for null.
		this.SendRichEvent("af_purchase", new Dictionary<string, string>() { { "af_revenue", price }, { "af_currency", currencyCode } });

		// Report events
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.Sale.ToString(), value: System.Convert.ToSingle(price));
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookPurchase(System.Convert.ToSingle(price), currencyCode);
	}

	public void ReportIslandFinish(int islandLevel) 
	{
		// Island level 5 gives the event name FinishIsland_5, which is used for both the Facebook
		// event and SendEvent.
		var level = string.Format("{0}_{1}", UserTrackingEventType.FinishIsland, islandLevel);

		// Report events
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(level);
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_level_achieved", value: islandLevel);
		
		this.SendEvent(level);
	}

	public void ReportSessionStart(string secretKey) 
	{
		// Report Facebook event
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.StartGame.ToString());
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_activate_app");
		
		var parameters = new Dictionary<string, string> { {SESSION_START_CKID_VALUE_KEY, secretKey } };
		this.SendRichEvent(UserTrackingEventType.StartGame.ToString(), parameters);
	}

	public void ReportPirateBought() 
	{
        // Report Facebook event
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.PirateBought.ToString());
        
		this.SendEvent(UserTrackingEventType.PirateBought.ToString());
	}
    
    public void ReportTutorialEnd() 
	{
		this.SendEvent(UserTrackingEventType.TutorialEnded.ToString());

		// Report events
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.TutorialEnded.ToString());
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_tutorial_completion");
	}

	public void ReportInvitesSent(int numberOfInvites)
	{
		JellyLog.Log($"[User Tracker] sending invite sent event with: {numberOfInvites} invites", LogLevelType.Trace);

		var parameters = new Dictionary<string, string> {{"NumberOfInvites", numberOfInvites.ToString()}};

		// Report events
		JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.InviteSent.ToString(), value: numberOfInvites);
		this.SendRichEvent(UserTrackingEventType.InviteSent.ToString(), parameters);		
	}

	/// <summary>
	/// Empty hook that WebTracker does not override, so under WebTracker rich events reach only
	/// Facebook.
	/// </summary>
	protected virtual void SendRichEvent(string EventNames, Dictionary<string, string> values) {
	}
}
