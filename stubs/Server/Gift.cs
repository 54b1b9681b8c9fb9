// Stand-in for the Pirate Kings game server: a gift waiting in a player's inbox.
using System;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	internal sealed class Gift
	{
		public string Id = Guid.NewGuid().ToString("N");
		public string From;
		public string Source = "Player";
		public JArray Valuables;
		public DateTime Expires = DateTime.UtcNow.AddDays(3);
		public bool Seen;
		public bool Claimed;

		public JObject Json()
		{
			return new JObject
			{
				["GiftId"] = Id, ["From"] = new JObject { ["PlayerId"] = From }, ["Source"] = Source, ["Status"] = Seen ? "Seen" : "New",
				["ExpiresInSecs"] = (int)Math.Max(0, (Expires - DateTime.UtcNow).TotalSeconds), ["IsClaimed"] = Claimed, ["Valuables"] = Valuables
			};
		}
	}
}
