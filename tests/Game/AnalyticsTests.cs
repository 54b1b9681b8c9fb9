using System.Linq;
using MideRel;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Analytics and tracking: what play raises reaches the analytics services with its values, and the
	/// install's attribution reaches the game server.</summary>
	[Collection("Game")]
	public class AnalyticsTests
	{
		private readonly GameSession _session;

		public AnalyticsTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void ALanguageChangeReachesTheTrackingQueueWithItsValueTheLoginTheCloudAnalyticsAndTheAttributionTheServer()
		{
			GameSession.WaitForWheel();
			JellyServiceLocator.LanguageManager.SetNextLanguage();
			Assert.True(Engine.RunUntil(() => (string)Report("Set_AppLanguage")?["AppLanguage"] == "Spanish", 10f), "the language change never reached the tracking queue");
			JellyServiceLocator.LanguageManager.SetNextLanguage();
			Assert.True(Engine.RunUntil(() => (string)Report("Set_AppLanguage")["AppLanguage"] == "English", 10f));

			CKMClient client = JellyServiceLocator.CkmClient;
			Assert.Contains(_session.Server.AnalyticsReports, r => (string)r["Data"]["Name"] == "Login_complete" && (string)r["Data"]["Properties"]["SecretKey"] == client.SecretKey);
			Assert.Equal(JellyServiceLocator.AppsFlyerManager.AppsflyerId, _session.Server.Find(p => p.Key == client.SecretKey).AppsFlyerId);
		}

		/// <summary>The latest message of that event in the tracking queue.</summary>
		private JToken Report(string eventId)
		{
			return _session.Server.AnalyticsReports.LastOrDefault(r => (string)r["Data"]["EventId"] == eventId)?["Data"];
		}
	}
}
