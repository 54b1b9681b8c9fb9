// Stand-in for the Pirate Kings game server: a small HTTP server on 127.0.0.1 that answers the client's JSON calls from its players,
// kept on disk in the run's data folder (Server/Pirates.json) as a server keeps them, so that a returning player finds their state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer : IDisposable
	{
		private static readonly string[] RivalNames = { "Blackbeard", "Anne Bonny", "Calico Jack", "Red Legs", "Long Ben" };

		private readonly HttpListener _listener = new HttpListener();
		private readonly Random _random;
		private readonly List<Pirate> _pirates = new List<Pirate>();
		private readonly Dictionary<string, Func<Pirate, JObject, JObject>> _routes;
		private readonly string _file = Path.Combine(UnityEngine.StandIn.Engine.DataPath, "Server", "Pirates.json");
		private DateTime _started = DateTime.UtcNow;

		private GameServer(int port, int? seed)
		{
			_random = seed.HasValue ? new Random(seed.Value) : new Random();
			Url = string.Format("http://127.0.0.1:{0}/", port);
			_routes = Routes();
			if (File.Exists(_file))
			{
				JObject kept = JObject.Parse(File.ReadAllText(_file));
				_started = (DateTime)kept["Started"];
				_pirates.AddRange(kept["Pirates"].ToObject<List<Pirate>>(JsonSerializer.Create(Kept)));
			}
			foreach (string name in _pirates.Count > 0 ? new string[0] : RivalNames)
			{
				Pirate rival = NewPirate(null, null, name);
				rival.IsRival = true;
				rival.Cash = 200000L * (_pirates.Count + 1);
				rival.Shields = _random.Next(Economy.MaxShields + 1);
				for (int i = 0; i < 5; i++)
				{
					rival.Items[i] = _random.Next(1, Economy.ItemMaxLevel + 1);
				}
			}
			_listener.Prefixes.Add(Url);
			_listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public string Url { get; }

		/// <summary>The oldest client version that may log in (an older one is answered OldGameClient): any, or the version that
		/// PK_MIN_CLIENT_VERSION names.</summary>
		public int MinimumClientVersion { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("PK_MIN_CLIENT_VERSION"), out int version) ? version : 0;

		/// <summary>How long each tournament runs, one after the other from the server's start: a day, or the seconds that
		/// PK_TOURNAMENT_SECONDS names.</summary>
		public TimeSpan TournamentLength { get; set; } = TimeSpan.FromSeconds(double.TryParse(Environment.GetEnvironmentVariable("PK_TOURNAMENT_SECONDS"), out double seconds) ? seconds : 86400);

		public static GameServer Start(int port, int? seed = null)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			return new GameServer(port, seed);
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("[Server] " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
			string text = new StreamReader(context.Request.InputStream).ReadToEnd();
			if (Analytics(path, text))
			{
				context.Response.Close();
				return;
			}
			JObject request = text.Trim().Length > 0 ? JObject.Parse(text) : new JObject();
			JObject answer;
			Func<Pirate, JObject, JObject> handler;
			if (path.StartsWith("promo/use/", StringComparison.OrdinalIgnoreCase))
			{
				Pirate me = Find(p => p.Key == path.Split('/').ElementAtOrDefault(2));
				answer = Handle(path, me, me?.Session, request, PromoCode);
			}
			else if (path == "prelogin")
			{
				answer = PreloginData();
			}
			else if (path.StartsWith("bundles/", StringComparison.Ordinal))
			{
				answer = Bundle(path);
				Console.WriteLine("[Server] " + path + " -> bundle");
			}
			else if (path.StartsWith("textures/", StringComparison.Ordinal))
			{
				Console.WriteLine("[Server] " + path + " -> texture");
				byte[] png = new UnityEngine.Texture2D(4, 4).EncodeToPNG();
				context.Response.ContentType = "image/png";
				context.Response.OutputStream.Write(png, 0, png.Length);
				context.Response.Close();
				return;
			}
			else if (_routes.TryGetValue(path, out handler))
			{
				answer = Handle(path, Find(p => p.Key == (string)request["secretKey"]), (string)request["sessionToken"], request, handler);
			}
			else
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				Console.WriteLine("[Server] " + path + " -> not found");
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private JObject Handle(string path, Pirate me, string session, JObject request, Func<Pirate, JObject, JObject> handler)
		{
			JObject answer;
			try
			{
				Require(me != null || path == "v5.0/login");
				Require(me == null || me.Session == session, "SessionExpired");
				if (me != null)
				{
					Regenerate(me);
				}
				answer = handler(me, request);
				me = me ?? Find(p => p.Key == (string)answer["Key"]);
				answer = Reply(path, me, answer, "OK");
			}
			catch (Refusal refusal)
			{
				answer = Reply(path, refusal.Code == "SessionExpired" ? null : me, new JObject(), refusal.Code);
			}
			Console.WriteLine("[Server] {0} player={1} -> {2}", path, me == null ? "-" : me.Name, answer["ErrorCode"]);
			Directory.CreateDirectory(Path.GetDirectoryName(_file));
			File.WriteAllText(_file, new JObject { ["Started"] = _started, ["Pirates"] = JArray.FromObject(_pirates, JsonSerializer.Create(Kept)) }.ToString());
			return answer;
		}

		/// <summary>How the players are kept on disk: every field, the collections that a player starts with included.</summary>
		private static readonly JsonSerializerSettings Kept = new JsonSerializerSettings { ContractResolver = new KeptFields(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		private sealed class KeptFields : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Writable = true;
				return property;
			}
		}

		/// <summary>The answer with the player's state; the island goes with the login and wherever it changed.</summary>
		private JObject Reply(string path, Pirate me, JObject answer, string code)
		{
			answer["ErrorCode"] = code;
			if (me == null)
			{
				return answer;
			}
			me.CacheIndex++;
			answer["PlayerState"] = PlayerState(me);
			JObject island = me.Island();
			if (path == "v5.0/login" || island.ToString() != me.SentIsland)
			{
				answer["Island"] = island;
				me.SentIsland = island.ToString();
			}
			answer["NextSpinClaimSeconds"] = me.Spins >= Economy.MaxSpins ? 0 : (int)(Economy.SpinTickSeconds - (DateTime.UtcNow - me.SpinClock).TotalSeconds);
			answer["DidIncrementCacheIndex"] = true;
			if (me.UnreadNews > 0)
			{
				answer["News"] = NewsJson(me, me.UnreadNews);
				me.UnreadNews = 0;
			}
			return answer;
		}

		/// <summary>The address of a picture that the server hands out (promotions, banners, gifts): a blank PNG here.</summary>
		private string Texture(string name)
		{
			return Url + "textures/" + name + ".png";
		}

		/// <summary>A downloaded bundle: its art is blank here, so it holds only its text assets by name: an island's item places
		/// ("data"), one place a level for each of its five items, and the map's island names ("Names").</summary>
		private static JObject Bundle(string path)
		{
			var bundle = new JObject { ["name"] = Path.GetFileNameWithoutExtension(path) };
			if (System.Text.RegularExpressions.Regex.IsMatch(path, @"/Island\d+\.unity3d$"))
			{
				JArray Places() => new JArray(Enumerable.Range(0, Economy.ItemMaxLevel).Select(i => new JObject()));
				bundle["data"] = new JObject { ["Buildings"] = Places(), ["Animals"] = Places(), ["Natures"] = Places(), ["Ships"] = Places(), ["Artifacts"] = Places() }.ToString(Formatting.None);
			}
			if (System.Text.RegularExpressions.Regex.IsMatch(path, @"/MapIslands\d+\.unity3d$"))
			{
				bundle["Names"] = new JObject { ["Names"] = new JArray(Enumerable.Range(1, Economy.Islands).Select(i => "Island " + i)) }.ToString(Formatting.None);
			}
			return bundle;
		}

		private JObject PlayerState(Pirate me)
		{
			Pirate king = _pirates.Where(p => p != me).OrderByDescending(p => p.Cash).FirstOrDefault();
			var state = new JObject
			{
				["Spins"] = me.Spins, ["Cash"] = me.Cash, ["Shields"] = me.Shields, ["TotalSpins"] = me.TotalSpins, ["RankPoints"] = me.RankPoints,
				["CashKing"] = king?.Simple("Random"), ["CashKingCash"] = king == null ? 0 : king.Cash, ["CacheIndex"] = me.CacheIndex,
				["HasNewGifts"] = me.Gifts.Any(g => !g.Seen && !g.Claimed), ["HasNewFriendRequest"] = me.NewRequests,
				["TournamentsData"] = me.Earned, ["QuestsStatus"] = new JArray(Quests(me).Select(q => new JObject { ["QuestId"] = q["QuestId"], ["QuestProgress"] = q["QuestProgress"] }))
			};
			me.Earned = new JArray();
			return state;
		}

		private JArray NewsJson(Pirate me, int count)
		{
			return new JArray(me.News.Take(count).Select(n =>
			{
				var item = (JObject)n.Item.DeepClone();
				item["SecondsAgo"] = (DateTime.UtcNow - n.At).TotalSeconds;
				return item;
			}));
		}

		private void Regenerate(Pirate me)
		{
			DateTime now = DateTime.UtcNow;
			if (me.Spins >= Economy.MaxSpins)
			{
				me.SpinClock = now;
				return;
			}
			int ticks = (int)((now - me.SpinClock).TotalSeconds / Economy.SpinTickSeconds);
			me.Spins = Math.Min(Economy.MaxSpins, me.Spins + ticks * Economy.SpinTick);
			me.SpinClock = me.SpinClock.AddSeconds(ticks * Economy.SpinTickSeconds);
		}

		private Pirate NewPirate(string udid, string fbId, string name)
		{
			var pirate = new Pirate
			{
				Id = Guid.NewGuid().ToString("N"), Key = Guid.NewGuid().ToString("N"), Udid = udid, FbId = fbId, Name = name,
				Code = _random.Next(10000000, 99999999).ToString(), Cash = 50000, Spins = Economy.MaxSpins, SlotTokens = 1
			};
			pirate.Avatar = Economy.Avatars[_random.Next(3)];
			pirate.Owned.Add(pirate.Avatar);
			_pirates.Add(pirate);
			return pirate;
		}

		internal Pirate Find(Func<Pirate, bool> match)
		{
			return _pirates.FirstOrDefault(match);
		}

		private Pirate Other(Pirate me, string id)
		{
			Pirate other = Find(p => p.Id == id);
			if (other == null || other == me)
			{
				throw new Refusal("InvalidRequest");
			}
			return other;
		}

		private static int Index(JToken value, int count)
		{
			int index;
			if (!int.TryParse((string)value, out index) || index < 0 || index >= count)
			{
				throw new Refusal("InvalidRequest");
			}
			return index;
		}

		private static void Require(bool condition, string code = "InvalidRequest")
		{
			if (!condition)
			{
				throw new Refusal(code);
			}
		}

		private sealed class Refusal : Exception
		{
			public Refusal(string code) : base(code)
			{
				Code = code;
			}

			public string Code { get; }
		}
	}
}
