// Stand-in for the AppsFlyer attribution SDK: no attribution server here. Each call is logged; the device's AppsFlyer id
// is made once a run. Conversion data answers as AppsFlyer does for an install that no ad brought: organic, sent to the
// callback object's didReceiveConversionData as the SDK sends it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	private static readonly string Id = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + Math.Abs(Guid.NewGuid().GetHashCode());

	public static void setAppsFlyerKey(string key)
	{
		Log("setAppsFlyerKey " + key);
	}

	public static void setAppID(string appId)
	{
		Log("setAppID " + appId);
	}

	public static void setIsDebug(bool isDebug)
	{
		Log("setIsDebug " + isDebug);
	}

	public static void setCustomerUserID(string id)
	{
		Log("setCustomerUserID " + id);
	}

	public static void init(string devKey, string callbackObject)
	{
		Log("init " + devKey + " " + callbackObject);
	}

	public static void trackAppLaunch()
	{
		Log("trackAppLaunch");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Log("trackRichEvent " + eventName + " {" + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)) + "}");
	}

	public static string getAppsFlyerId()
	{
		return Id;
	}

	public static void loadConversionData(string callbackObject)
	{
		Log("loadConversionData " + callbackObject + ": organic");
		GameObject.Find(callbackObject)?.SendMessage("didReceiveConversionData", "{\"af_status\":\"Organic\",\"af_message\":\"organic install\",\"is_first_launch\":true}");
	}

	private static void Log(string message)
	{
		Debug.Log("[AppsFlyer stand-in] " + message);
	}
}
