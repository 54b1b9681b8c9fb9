using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public static class SQSSender
{
    private const string BODY_FORMAT = "Action=SendMessage&MessageBody={0}";

    private static readonly Dictionary<string, string> Headers = new Dictionary<string, string>
    {
        { "Content-Type", "application/x-www-form-urlencoded" }
    };

    public static IEnumerator PostReport(string url, object report, string messageType)
    {
        var message = JsonConvert.SerializeObject(new Dictionary<string, object> { { "MessageType", messageType }, { "Data", report } });
        var body = Encoding.UTF8.GetBytes(string.Format(BODY_FORMAT, Uri.EscapeDataString(message)));
        var www = new WWW(url, body, Headers);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debugger.Log("SQS: failed to post " + messageType + ": " + www.error, Debugger.LogLevelType.Warn);
        }
    }
}
