// Stand-in for the Pirate Kings game server: mates, friend requests and codes, gifts, the fourth shield and the leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer
	{
		private IEnumerable<Pirate> Others(Pirate me)
		{
			return _pirates.Where(p => p != me);
		}

		private Pirate Friend(Pirate me, string id)
		{
			Require(me.Friends.Contains(id));
			return Other(me, id);
		}

		private static void Link(Pirate a, Pirate b)
		{
			long stamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			a.Friends.Add(b.Id);
			b.Friends.Add(a.Id);
			a.Requests.Remove(b.Id);
			b.Requests.Remove(a.Id);
			a.FriendsStamp = b.FriendsStamp = stamp;
		}

		private JObject GetFriends(Pirate me, JObject q)
		{
			long stamp = (long?)q["EpochTimeStamp"] ?? 0;
			if (stamp > 0 && stamp >= me.FriendsStamp)
			{
				return new JObject { ["Status"] = "Up2Date", ["LastTimeStamp"] = me.FriendsStamp };
			}
			return new JObject { ["Friends"] = new JArray(Others(me).Where(p => me.Friends.Contains(p.Id)).Select(p => p.Simple("Friend"))), ["LastTimeStamp"] = me.FriendsStamp, ["Status"] = "OK" };
		}

		private JObject PlayerByCode(Pirate me, JObject q)
		{
			Pirate other = Others(me).FirstOrDefault(p => string.Equals(p.Code, ((string)q["PlayerCode"])?.Trim(), StringComparison.OrdinalIgnoreCase));
			Require(other != null);
			return new JObject { ["InvitedPlayer"] = other.Simple("Friend") };
		}

		private JObject FriendRequests(Pirate me, JObject q)
		{
			var answer = new JObject
			{
				["FriendRequests"] = new JArray(me.Requests.Select(r => new JObject
				{
					["Friend"] = Other(me, r.Key).Simple("Friend"), ["IsNew"] = me.NewRequests, ["CreatedDate"] = new DateTimeOffset(r.Value).ToUnixTimeSeconds()
				}))
			};
			me.NewRequests = false;
			return answer;
		}

		private JObject SendFriendRequest(Pirate me, JObject q)
		{
			Pirate other = Other(me, (string)q["PlayerId"]);
			Require(!me.Friends.Contains(other.Id));
			if (me.Requests.ContainsKey(other.Id))
			{
				Link(me, other);
			}
			else
			{
				other.Requests[me.Id] = DateTime.UtcNow;
				other.NewRequests = true;
			}
			return new JObject();
		}

		private JObject AnswerFriendRequest(Pirate me, string id, bool approve)
		{
			Require(me.Requests.Remove(id));
			if (approve)
			{
				Link(me, Other(me, id));
			}
			return new JObject();
		}

		private JObject RemoveFriend(Pirate me, JObject q)
		{
			Pirate other = Friend(me, (string)q["PlayerId"]);
			me.Friends.Remove(other.Id);
			other.Friends.Remove(me.Id);
			me.FriendsStamp = other.FriendsStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			return new JObject();
		}

		private JObject SetReferral(Pirate me, JObject q)
		{
			string referral = (string)q["Referral"];
			Pirate referrer = me.Referral != null ? null : Others(me).FirstOrDefault(p => p.Code == referral || p.Id == referral);
			me.Referral = me.Referral ?? referral;
			if (referrer != null)
			{
				Link(me, referrer);
			}
			return new JObject();
		}

		private JObject InviteBonus(Pirate me, JObject q)
		{
			Require(!me.InviteBonus);
			me.InviteBonus = true;
			me.Spins += Economy.InviteSpins;
			return new JObject();
		}

		private void ResetGiftDay(Pirate me)
		{
			if (me.GiftDay != DateTime.UtcNow.Date)
			{
				me.GiftDay = DateTime.UtcNow.Date;
				me.GiftedToday.Clear();
			}
		}

		private JObject GiftData(Pirate me, JObject q)
		{
			ResetGiftDay(me);
			return new JObject
			{
				["GiftBoxes"] = new JArray(Economy.GiftBoxes.Select(id => new JObject { ["Id"] = id, ["ImageURL"] = Texture("gift_" + id), ["Title"] = char.ToUpper(id[0]) + id.Substring(1) + " gift", ["Description"] = "A gift of " + id + " for a mate" })),
				["AlreadySentGiftTo"] = new JArray(me.GiftedToday.Select(id => new JObject { ["PlayerId"] = id }))
			};
		}

		private JObject GetGifts(Pirate me, JObject q)
		{
			me.Gifts.RemoveAll(g => g.Claimed || g.Expires < DateTime.UtcNow);
			var answer = new JObject { ["Gifts"] = new JArray(me.Gifts.Select(g => g.Json())) };
			me.Gifts.ForEach(g => g.Seen = true);
			return answer;
		}

		private static JArray Valuables(string type, long amount)
		{
			return new JArray(new JObject { ["Valuable"] = type, ["Amount"] = amount });
		}

		private JObject SendGiftBox(Pirate me, JObject q)
		{
			ResetGiftDay(me);
			int box = Array.IndexOf(Economy.GiftBoxes, (string)q["GiftBoxId"]);
			var players = (q["Players"] as JArray ?? new JArray()).Select(p => Friend(me, (string)p["PlayerId"])).ToList();
			Require(box >= 0 && players.Count > 0 && players.All(p => !me.GiftedToday.Contains(p.Id)));
			foreach (Pirate friend in players)
			{
				me.GiftedToday.Add(friend.Id);
				friend.Gifts.Add(new Gift { From = me.Id, Valuables = box == 0 ? Valuables("Cash", 50000L * me.Level) : box == 1 ? Valuables("Spins", 5) : Valuables("SlotCoin", 1) });
			}
			return new JObject();
		}

		private JObject ClaimGift(Pirate me, JObject q)
		{
			Gift gift = me.Gifts.FirstOrDefault(g => g.Id == (string)q["GiftId"] && !g.Claimed && g.Expires > DateTime.UtcNow);
			Require(gift != null);
			foreach (JToken valuable in gift.Valuables)
			{
				long amount = (long)valuable["Amount"];
				switch ((string)valuable["Valuable"])
				{
					case "Cash":
						me.Earn(amount);
						break;
					case "Spins":
						me.Spins += (int)amount;
						break;
					case "Shield":
						Require(me.Shields + amount <= Economy.MaxShields);
						me.Shields += (int)amount;
						break;
					case "SlotCoin":
						me.SlotTokens += (int)amount;
						break;
				}
			}
			gift.Claimed = true;
			return new JObject { ["GiftId"] = gift.Id };
		}

		private JObject SendFourthShield(Pirate me, JObject q)
		{
			Pirate friend = Friend(me, (string)q["PlayerId"]);
			Require(me.FourthShields > 0);
			me.FourthShields--;
			friend.Gifts.Add(new Gift { From = me.Id, Valuables = Valuables("Shield", 1) });
			return new JObject();
		}

		private JObject Leaderboard(Pirate me, JObject q)
		{
			var global = _pirates.OrderByDescending(p => p.RankPoints).ToList();
			var friends = global.Where(p => p == me || me.Friends.Contains(p.Id)).ToList();
			return new JObject
			{
				["GlobalHighScores"] = new JArray(global.Take(50).Select(p => p.Simple(p == me ? "Me" : me.Friends.Contains(p.Id) ? "Friend" : "Random"))),
				["LeaderboardPosition"] = new JObject { ["GlobalPosition"] = global.IndexOf(me), ["FriendsPosition"] = friends.IndexOf(me) }
			};
		}
	}
}
