// Stand-in for the analytics services that the client reports to, served beside the game server: the cloud analytics
// server (settings: CloudAnalyticsServer; JSON events) and the Amazon SQS queue that the login's tracking URL names
// (SQS's form-encoded SendMessage). Each event that reaches them is logged with its values and kept, as the services keep it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer
	{
		/// <summary>The tracking queue's path, which the login hands the client as its tracking URL.</summary>
		private const string TrackingQueue = "sqs/tracking";

		/// <summary>The reports that reached the analytics services: the cloud analytics requests and the queue's messages.</summary>
		public ConcurrentQueue<JObject> AnalyticsReports { get; } = new ConcurrentQueue<JObject>();

		/// <summary>Takes an analytics report (true) or leaves the call to the game server (false).</summary>
		private bool Analytics(string path, string body)
		{
			JObject report;
			if (path.StartsWith("analytics/", StringComparison.Ordinal))
			{
				report = JObject.Parse(body);
				AnalyticsReports.Enqueue(report);
				Console.WriteLine("[Cloud analytics stand-in] {0} {1}", report["Data"]?["Name"], report["Data"]?["Properties"]?.ToString(Formatting.None));
				return true;
			}
			if (path != TrackingQueue)
				return false;
			string message = body.Split('&').Select(pair => pair.Split(new[] { '=' }, 2)).Where(pair => pair[0] == "MessageBody")
				.Select(pair => WebUtility.UrlDecode(pair[1])).FirstOrDefault();
			report = JObject.Parse(message);
			AnalyticsReports.Enqueue(report);
			Console.WriteLine("[SQS stand-in] {0} {1} {2}", report["MessageType"], report["Data"]["EventId"], report["Data"].ToString(Formatting.None));
			return true;
		}
	}
}
