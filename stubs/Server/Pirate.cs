// Stand-in for the Pirate Kings game server: one player's state, kept by the server (on disk, see GameServer).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	internal sealed class Pirate
	{
		public string Id;
		public string Key;
		public string Session;
		public string Udid;
		public string FbId;
		public string Name;
		public string Code;
		public string Language = "en";
		public string Avatar = Economy.Avatars[0];
		public string AppsFlyerId;
		public string Referral;
		public byte Face = 1;
		public byte Flag = 1;
		public bool IsRival;
		public bool FbBonus;
		public bool InviteBonus;
		public bool TutorialClaimed;
		public bool Push = true;
		public bool NewRequests;

		public long Cash;
		public int Spins;
		public int Shields;
		public int FourthShields;
		public int TotalSpins;
		public int RankPoints;
		public int CacheIndex;
		public int SlotTokens;
		public int FreeSlotSpins;
		public int Videos;
		public int StealHints;
		public long PirateCredits;
		public int Sessions;

		public int Level = 1;
		public readonly int[] Items = new int[5];
		public readonly bool[] Damaged = new bool[5];
		public readonly List<int> Pirates = new List<int>();
		public long Bucket;

		public DateTime Created = DateTime.UtcNow;
		public DateTime LastLogin = DateTime.UtcNow;
		public DateTime SpinClock = DateTime.UtcNow;
		public DateTime BucketClock = DateTime.UtcNow;
		public DateTime FreeSlotDay;
		public DateTime VideoDay;
		public DateTime GiftDay;
		public DateTime DoubleHitUntil;
		public readonly Dictionary<string, DateTime> PowerupsUntil = new Dictionary<string, DateTime>();

		public string SentIsland;
		public string PendingAction;
		public string PendingTarget;
		public int PendingBet;
		public JObject PendingSpin;
		public string[] StealIslands;
		public int StealKing;

		public readonly List<(DateTime At, JObject Item)> News = new List<(DateTime, JObject)>();
		public int UnreadNews;
		public readonly List<string> Revenge = new List<string>();
		public readonly HashSet<string> Friends = new HashSet<string>();
		public readonly Dictionary<string, DateTime> Requests = new Dictionary<string, DateTime>();
		public long FriendsStamp;
		public readonly List<Gift> Gifts = new List<Gift>();
		public readonly HashSet<string> GiftedToday = new HashSet<string>();
		public readonly List<JObject> Quests = new List<JObject>();
		public readonly HashSet<string> Owned = new HashSet<string> { Economy.Avatars[0], Economy.Avatars[1] };
		public readonly Dictionary<long, long> Scores = new Dictionary<long, long>();
		public readonly HashSet<long> ClaimedTournaments = new HashSet<long>();
		public JArray Earned = new JArray();
		public readonly HashSet<string> Orders = new HashSet<string>();
		public readonly Dictionary<string, string> FacebookPurchases = new Dictionary<string, string>();

		public readonly JObject Stats = new JObject
		{
			["Attacks"] = new JObject { ["Blocked"] = 0, ["Damaged"] = 0, ["Destroyed"] = 0 },
			["Defends"] = new JObject { ["Blocked"] = 0, ["Damaged"] = 0, ["Destroyed"] = 0 },
			["TimesStolen"] = 0, ["TimesStolenFrom"] = 0, ["TimesChestUnlocked"] = 0, ["TotalSlotSpins"] = 0, ["FriendsAttackedAmount"] = 0,
			["FoundCashKing"] = 0, ["GlobalCashSum"] = 0, ["DamageCausedSum"] = 0, ["CashStolenSum"] = 0, ["CashStolenFromSum"] = 0,
			["CashFromSlotSum"] = 0, ["CashFromChestSum"] = 0
		};

		public void Count(string path, long amount = 1)
		{
			var value = (JValue)Stats.SelectToken(path);
			value.Value = (long)value + amount;
		}

		public void Earn(long cash)
		{
			Cash += cash;
			Count("GlobalCashSum", cash);
		}

		public void AddNews(JObject item)
		{
			News.Insert(0, (DateTime.UtcNow, item));
			if (News.Count > 30)
			{
				News.RemoveAt(30);
			}
			UnreadNews = Math.Min(UnreadNews + 1, News.Count);
		}

		public JObject Simple(string type)
		{
			long fbid;
			long.TryParse(FbId, out fbid);
			return new JObject
			{
				["Name"] = Name, ["SecretKey"] = Id, ["PublicId"] = Id, ["FBID"] = fbid, ["Avatar"] = Face, ["Flag"] = Flag,
				["RankPoints"] = RankPoints, ["IslandLevel"] = Level, ["PirateAvatar"] = Avatar, ["PirateAvatarVer"] = 1, ["PlayerType"] = type
			};
		}

		public JObject Island()
		{
			string[] names = { "Building", "Animal", "Ship", "Nature", "Artifact" };
			var island = new JObject { ["Level"] = Level };
			for (int i = 0; i < names.Length; i++)
			{
				island[names[i]] = new JObject { ["Level"] = Items[i], ["IsDamaged"] = Damaged[i] };
			}
			return island;
		}
	}
}
