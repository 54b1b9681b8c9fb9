using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using JaldeLia.TestingAutomation;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The testing automation connector answers the testing tool's queries with what is on screen.</summary>
	[Collection("Game")]
	public class TestingAutomationTests
	{
		public TestingAutomationTests(GameSession session)
		{
		}

		[Fact]
		public void TheConnectorAnswersAQueryOnItsPortWithTheObjectsOnScreen()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			GameObject connector = Engine.Build("TestingAutomation", null, typeof(PKTestingAutomationConnector));
			typeof(TestingAutomationConnector).GetField("_port", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(connector.GetComponent<PKTestingAutomationConnector>(), port);
			Engine.Activate(connector);
			Engine.Run(0.1f);

			JObject Ask(string query)
			{
				Task<string> answer = Task.Run(() =>
				{
					using (var client = new TcpClient("127.0.0.1", port))
					{
						var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
						writer.WriteLine(query);
						return new StreamReader(client.GetStream()).ReadLine();
					}
				});
				Assert.True(Engine.RunUntil(() => answer.IsCompleted, 10f));
				return JObject.Parse(answer.Result);
			}

			// A client that leaves without asking stops no later answer.
			new TcpClient("127.0.0.1", port).Close();
			JToken coinStack = Ask("{\"QueryType\":\"Extended\",\"QueryString\":\"CoinStack\"}")["Results"][0];
			Assert.Equal("SlotMachine/CoinStack", (string)coinStack["FullName"]);
			Assert.Equal(GameSession.Find("CoinStack").GetComponentsInChildren<Coin>().Length.ToString(), (string)coinStack["Members"]["CoinStackSize"]);
			Assert.Empty(Ask("{\"QueryType\":\"ByType\",\"QueryString\":\"NoSuchType\"}")["Results"]);
			Assert.Empty(Ask("{\"QueryType\":\"ByShorName\",\"QueryString\":\"NoSuchObject\"}")["Results"]);
			Object.Destroy(connector);
		}
	}
}
