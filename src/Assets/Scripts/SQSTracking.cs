using System.Collections.Generic;
using MideRel.Utils;

public static class SQSTracking
{
    private const string EVENT_MESSAGE_TYPE = "Event";
    private const string EVENT_ID_KEY = "EventId";

    private static string _trackingUrl;

    public static void Init(string trackingUrl)
    {
        _trackingUrl = trackingUrl;
    }

    public static void SendEvent(string eventId, Dictionary<string, object> parameters, Dictionary<string, object> superProperties)
    {
        if (string.IsNullOrEmpty(_trackingUrl))
        {
            return;
        }

        var data = new Dictionary<string, object>(superProperties);
        foreach (var parameter in parameters ?? new Dictionary<string, object>())
        {
            data[parameter.Key] = parameter.Value;
        }

        data[EVENT_ID_KEY] = eventId;
        JBMonoHelper.HelperGameObject.StartCoroutine(SQSSender.PostReport(_trackingUrl, data, EVENT_MESSAGE_TYPE));
    }
}
