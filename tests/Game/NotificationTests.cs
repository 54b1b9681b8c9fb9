using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using MideRel;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The notifications: the local ones scheduled when the game pauses, the push setting and a push's deep link.</summary>
	[Collection("Game")]
	public class NotificationTests
	{
		private readonly GameSession _session;

		public NotificationTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void PausingSchedulesTheLocalNotificationsAndAPushReadWhileAwayTellsTheNextSession()
		{
			GameSession.WaitForWheel();
			ELANManager.CancelAllNotifications(false);
			Engine.Pause(true);
			Assert.Contains(ELANManager.Pending, n => n.Id.StartsWith("LocalGeneral_") && n.Due > System.DateTime.Now.AddHours(23));
			FirebaseMessaging.Deliver(new Dictionary<string, string> { ["notificationData"] = "{\"Id\":\"come_back_42\"}" });
			Engine.Pause(false);
			Assert.True(Engine.RunUntil(() => _session.Server.AnalyticsReports.Any(r => (string)r["Data"]["EventId"] == "General_New_Session"
				&& (string)r["Data"]["PushNotificationId"] == "come_back_42"), 10f), "the new session never told the push's id");

			string key = JellyServiceLocator.CkmClient.SecretKey;
			JellyServiceLocator.CkmClient.SetPushNotifications(false);
			Assert.True(Engine.RunUntil(() => !_session.Server.Find(p => p.Key == key).Push, 10f), "the server never heard the push setting");
			JellyServiceLocator.CkmClient.SetPushNotifications(true);
			Assert.True(Engine.RunUntil(() => _session.Server.Find(p => p.Key == key).Push, 10f));
		}
	}
}
