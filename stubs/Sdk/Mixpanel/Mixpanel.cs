// Stand-in for the Mixpanel analytics client: no Mixpanel here; each event, profile update and transaction is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Mixpanel
{
	public enum EngageOptions
	{
		set,
		set_once,
		add,
		append,
		union
	}

	public static string Token { get; set; }

	public static void SendEvent(string eventName, IDictionary<string, object> properties, IDictionary<string, object> superProperties)
	{
		Log("event " + eventName + " " + Format(properties) + " " + Format(superProperties));
	}

	public static void SendEngage(EngageOptions option, IDictionary<string, object> properties)
	{
		Log("engage " + option + " " + Format(properties));
	}

	public static void SendTransaction(DateTime time, float amount)
	{
		Log("transaction " + amount + " at " + time.ToString("o"));
	}

	private static string Format(IDictionary<string, object> properties)
	{
		return "{" + string.Join(", ", (properties ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)) + "}";
	}

	private static void Log(string message)
	{
		Debug.Log("[Mixpanel stand-in] " + (string.IsNullOrEmpty(Token) ? "(no token) " : "") + message);
	}
}
