/*
 * Carries the details of one popup for analytics: its type, trigger, trigger data, in-app item id
 * and action taken, defaulting to None, -1, an empty string and Empty.
 */
using PirateKings;

public class AnalyticsPopupData
{
    public AnalyticsPopupData(MessagePopup.PopupType popupType, PopupTrigger popupTrigger = PopupTrigger.None, int triggerData = -1, string inAppItemId = "", AnalyticsManager.ExtraData actionTaken = AnalyticsManager.ExtraData.Empty)
    {
        this.PopupType   = popupType;
        this.PopupTrigger = popupTrigger;
        this.TriggerData = triggerData;
	    this.InAppItemId = inAppItemId;
	    this.ActionTaken = actionTaken;
    }

    public MessagePopup.PopupType PopupType { get; set; }
    public AnalyticsManager.ExtraData ActionTaken { get; set; }
    public PopupTrigger PopupTrigger { get; set; }
    public int TriggerData { get; set; }
    public string InAppItemId { get; set; }
    /// <summary>
    /// The constructor does not set this, so it stays 0 until assigned.
    /// </summary>
    public int BetMultiplierUsed { get; set; }
}
