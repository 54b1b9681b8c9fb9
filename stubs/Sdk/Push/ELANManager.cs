// Stand-in for the ELAN local notifications plug-in (Android): no notification tray here. It keeps the scheduled
// notifications in Pending, as the device holds them until they are due or cancelled, and logs each call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ELANManager
{
	public sealed class Notification
	{
		public string Title;
		public string Message;
		public string Id;
		public DateTime Due;
	}

	public static readonly List<Notification> Pending = new List<Notification>();

	public static void SendNotification(string title, string message, string id, long delaySeconds, bool repeat)
	{
		Debug.Log("[ELAN stand-in] notification " + id + " in " + delaySeconds + " s: " + title + ": " + message);
		Pending.RemoveAll(n => n.Id == id);
		Pending.Add(new Notification { Title = title, Message = message, Id = id, Due = DateTime.Now.AddSeconds(delaySeconds) });
	}

	public static void CancelAllNotifications(bool log)
	{
		Debug.Log("[ELAN stand-in] cancel all notifications");
		Pending.Clear();
	}

	public static void FinalizePlayerPrefChanges()
	{
		PlayerPrefs.Save();
	}
}
