// Stand-in for the Pirate Kings game server: the wheel, attacks, raids, island building and the rewards around them.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer
	{
		private JObject Spin(Pirate me, JObject q)
		{
			int bet = (int?)q["Multiplier"] ?? 0;
			Require(Economy.Bets.Contains(bet));
			Require(me.Spins >= bet, "OutOfSpins");
			me.Spins -= bet;
			me.TotalSpins++;
			var slots = (JArray)Economy.Wheel(me.Level, bet)["Slots"];
			// A development server lands where a development client's cheat asks (ExpectedResult), else where chance does.
			int expected = (int?)q["ExpectedResult"] ?? -1;
			JToken slot = slots[expected >= 0 && expected < slots.Count ? expected : _random.Next(slots.Count)];
			long value = (long)slot["Val"];
			var answer = new JObject { ["SlotId"] = slot["Id"], ["Multiplier"] = bet };
			me.PendingAction = (string)slot["Type"];
			me.PendingBet = bet;
			switch (me.PendingAction)
			{
				case "Cash":
					me.Earn(value);
					break;
				case "Golden":
					me.Earn(value);
					Score(me, "GoldenWedge", 50);
					break;
				case "Spins":
					me.Spins += (int)value;
					break;
				case "Shield":
					if (me.Shields < Economy.MaxShields)
					{
						me.Shields++;
					}
					else
					{
						me.FourthShields++;
					}
					break;
				case "Attack":
					Pirate target = Others(me).Where(p => p.Items.Any(level => level > 0)).OrderBy(p => _random.Next()).First();
					me.PendingTarget = target.Id;
					answer["RandomAttackTarget"] = target.Simple("Random");
					answer["RandomAttackIsland"] = target.Island();
					answer["RevengeList"] = new JArray(me.Revenge.Select(id => Find(p => p.Id == id).Simple("Revenge")));
					break;
				case "Steal":
					Pirate king = Others(me).OrderByDescending(p => p.Cash).First();
					var islands = Others(me).Where(p => p != king).OrderBy(p => _random.Next()).Take(2).ToList();
					me.StealKing = _random.Next(3);
					islands.Insert(me.StealKing, king);
					me.StealIslands = islands.Select(p => p.Id).ToArray();
					answer["StealIslands"] = new JArray(islands.Select(p => p.Island()));
					break;
			}
			me.PendingSpin = me.PendingAction == "Attack" || me.PendingAction == "Steal" ? (JObject)answer.DeepClone() : null;
			Progress(me, "Other");
			return answer;
		}

		private JObject Attack(Pirate me, Pirate target, JObject q)
		{
			Require(me.PendingAction == "Attack");
			int item = Array.IndexOf(Economy.Items, (string)q["ItemType"]);
			Require(item >= 0);
			string result;
			if (target.Shields > 0)
			{
				target.Shields--;
				result = "Shield";
			}
			else if (target.Items[item] == 0)
			{
				result = "HitCoinStash";
			}
			else if (target.Damaged[item])
			{
				target.Items[item]--;
				target.Damaged[item] = false;
				result = "DestroyedItem";
			}
			else
			{
				target.Damaged[item] = true;
				result = "DamagedItem";
			}
			long gold = Economy.AttackGold(me.Level) / (result == "Shield" || result == "HitCoinStash" ? 2 : 1);
			long multiplied = gold * me.PendingBet * (me.DoubleHitUntil > DateTime.UtcNow ? 2 : 1);
			me.DoubleHitUntil = DateTime.MinValue;
			me.Earn(multiplied);
			string kind = result == "Shield" ? "Blocked" : result == "DestroyedItem" ? "Destroyed" : "Damaged";
			me.Count("Attacks." + kind);
			me.Count("DamageCausedSum", multiplied);
			target.Count("Defends." + kind);
			if (me.Friends.Contains(target.Id))
			{
				me.Count("FriendsAttackedAmount");
			}
			target.AddNews(new JObject { ["Type"] = "Attack", ["ByWhom"] = me.Simple("News"), ["AttackData"] = new JObject { ["Result"] = result, ["AttackedItem"] = Economy.Items[item] } });
			target.Revenge.Remove(me.Id);
			target.Revenge.Insert(0, me.Id);
			target.Revenge.RemoveRange(Math.Min(10, target.Revenge.Count), Math.Max(0, target.Revenge.Count - 10));
			Progress(me, "Killer");
			Score(me, result == "Shield" ? "AttackShield" : "AttackDamage", result == "Shield" ? 5 : 10);
			var answer = new JObject
			{
				["GoldGained"] = gold, ["Result"] = result, ["PublicID"] = target.Id,
				["Multiplier"] = me.PendingBet, ["GoldGainedMultiplied"] = multiplied
			};
			me.PendingAction = null;
			me.PendingSpin = null;
			return answer;
		}

		private JObject Steal(Pirate me, JObject q)
		{
			Require(me.PendingAction == "Steal");
			int index = Index(q["StealIndex"], 3);
			var victims = me.StealIslands.Select(id => Find(p => p.Id == id)).ToArray();
			long[] amounts = victims.Select((p, i) => Math.Max(0, p.Cash) / (i == me.StealKing ? 4 : 10)).ToArray();
			Pirate victim = victims[index];
			long stolen = amounts[index];
			victim.Cash -= stolen;
			victim.Count("TimesStolenFrom");
			victim.Count("CashStolenFromSum", stolen);
			victim.AddNews(new JObject { ["Type"] = "Steal", ["ByWhom"] = me.Simple("News"), ["StealData"] = new JObject { ["StolenAmount"] = stolen } });
			me.Earn(stolen * me.PendingBet);
			me.Count("TimesStolen");
			me.Count("CashStolenSum", stolen * me.PendingBet);
			if (index == me.StealKing)
			{
				me.Count("FoundCashKing");
			}
			Progress(me, "Robber");
			Score(me, index == me.StealKing ? "StealFromCashKing" : "StealCash", index == me.StealKing ? 40 : 20);
			var answer = new JObject
			{
				["IslandIdentities"] = new JArray(victims.Select(p => p.Simple("Random"))), ["CashAmounts"] = new JArray(amounts), ["CashKingIndex"] = me.StealKing,
				["StolenAmount"] = stolen, ["StolenAmountMultiplied"] = stolen * me.PendingBet, ["Multiplier"] = me.PendingBet, ["PublicID"] = victim.Id
			};
			me.PendingAction = null;
			me.PendingSpin = null;
			return answer;
		}

		private JObject StealHint(Pirate me, JObject q)
		{
			Require(me.PendingAction == "Steal" && me.StealHints < Economy.StealHintCap);
			me.StealHints++;
			return new JObject { ["StealHint"] = new JObject { ["IslandIndex"] = (me.StealKing + 1 + _random.Next(2)) % 3 }, ["RemainingStealHintRVCap"] = Economy.StealHintCap - me.StealHints, ["AdProvider"] = "StandIn" };
		}

		private JObject Build(Pirate me, JObject q, bool repair)
		{
			int item = Array.IndexOf(Economy.Items, (string)q["ItemType"]);
			Require(item >= 0 && (repair ? me.Damaged[item] : !me.Damaged[item] && me.Items[item] < Economy.ItemMaxLevel));
			JObject sale = SaleItems(me).FirstOrDefault(s => (string)s["ItemType"] == Economy.Items[item] && (int)s["ItemLevel"] == me.Items[item]);
			long price = repair ? (long)(Economy.ItemPrice(me.Level, item, me.Items[item]) * Economy.RepairModifier)
				: sale != null ? (long)sale["Price"] : Economy.ItemPrice(me.Level, item, me.Items[item] + 1);
			Require(me.Cash >= price, "NotEnoughCash");
			me.Cash -= price;
			if (repair)
			{
				me.Damaged[item] = false;
			}
			else
			{
				me.Items[item]++;
				me.RankPoints++;
			}
			return new JObject { ["CashSpent"] = price };
		}

		private JObject FinishIsland(Pirate me, JObject q)
		{
			Require(me.Level < Economy.Islands && me.Items.All(l => l == Economy.ItemMaxLevel) && !me.Damaged.Any(d => d));
			AccrueBucket(me);
			me.Level++;
			Array.Clear(me.Items, 0, 5);
			me.Pirates.Add(0);
			me.RankPoints += 10;
			return new JObject
			{
				["NewIslandShopPrice"] = Economy.ShopPrices(me.Level), ["PreviousCompletedIslandEconomy"] = Economy.CompletedEconomy(me.Level - 2),
				["BetWheelsData"] = Economy.BetWheels(me.Level), ["RepairItemPriceModifier"] = Economy.RepairModifier
			};
		}

		private long SaleWindow()
		{
			return (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalHours;
		}

		private JObject[] SaleItems(Pirate me)
		{
			int item = Array.IndexOf(me.Items, me.Items.Min());
			if (me.Items[item] >= Economy.ItemMaxLevel)
			{
				return new JObject[0];
			}
			long price = Economy.ItemPrice(me.Level, item, me.Items[item] + 1) * 7 / 10;
			return new[]
			{
				new JObject
				{
					["ItemType"] = Economy.Items[item], ["ItemLevel"] = me.Items[item], ["Price"] = price - price % 100, ["SaleDuration"] = 3600,
					["RemainingTime"] = 3600 - (int)((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds % 3600)
				}
			};
		}

		private void AccrueBucket(Pirate me)
		{
			long rate = me.Pirates.Select((n, i) => i < me.Level - 1 ? Economy.CashRate(i, n) : 0).Sum();
			long cap = me.Pirates.Count == 0 ? 0 : (long)Economy.CompletedEconomy(me.Pirates.Count - 1)["AbsoluteMaxClaim"];
			me.Bucket = Math.Min(cap, me.Bucket + (long)((DateTime.UtcNow - me.BucketClock).TotalHours * rate));
			me.BucketClock = DateTime.UtcNow;
		}

		private JObject UpgradeCompletedIsland(Pirate me, JObject q)
		{
			int index = ((int?)q["islandIndex"] ?? 0) - 1;
			Require(index >= 0 && index < me.Pirates.Count && me.Pirates[index] < Economy.ItemMaxLevel);
			// The first pirate, bought in the client's completed-islands tutorial, is free, as that tutorial shows it.
			long price = me.Pirates.All(n => n == 0) ? 0 : Economy.PirateUpgradePrice(index, me.Pirates[index] + 1);
			Require(me.Cash >= price, "NotEnoughCash");
			AccrueBucket(me);
			me.Cash -= price;
			me.Pirates[index]++;
			return new JObject { ["CurrentBucketCashAmount"] = me.Bucket };
		}

		private JObject ClaimCompletedIslands(Pirate me, JObject q)
		{
			AccrueBucket(me);
			long claimed = me.Bucket;
			me.Earn(claimed);
			me.Bucket = 0;
			return new JObject { ["ClaimAmount"] = claimed, ["NewBucketAmount"] = 0 };
		}

		private JObject ViewIsland(Pirate other)
		{
			return new JObject { ["WantedIsland"] = other.Island(), ["PlayerRankPoints"] = other.RankPoints };
		}

		private static bool HasFreeSlotSpin(Pirate me)
		{
			return me.FreeSlotDay != DateTime.UtcNow.Date;
		}

		private JObject SlotSpin(Pirate me, JObject q)
		{
			if (HasFreeSlotSpin(me))
			{
				me.FreeSlotDay = DateTime.UtcNow.Date;
				me.FreeSlotSpins++;
			}
			else
			{
				Require(me.SlotTokens > 0);
				me.SlotTokens--;
			}
			int win = _random.Next(1, 9);
			long amount = win * 10000L * me.Level;
			me.Earn(amount);
			me.Count("TotalSlotSpins");
			me.Count("CashFromSlotSum", amount);
			return new JObject { ["Result"] = "Win" + win, ["WonAmount"] = amount, ["FreeSlotSpinsCount"] = me.FreeSlotSpins };
		}

		private JObject OpenChest(Pirate me, JObject q)
		{
			Require(me.FreeSlotSpins >= Economy.ChestFreeSpins);
			me.FreeSlotSpins = 0;
			long amount = 1000000L * me.Level;
			me.Earn(amount);
			me.Count("TimesChestUnlocked");
			me.Count("CashFromChestSum", amount);
			return new JObject { ["WonAmount"] = amount };
		}

		private int VideosLeft(Pirate me)
		{
			if (me.VideoDay != DateTime.UtcNow.Date)
			{
				me.VideoDay = DateTime.UtcNow.Date;
				me.Videos = 0;
			}
			return Economy.VideoLimit - me.Videos;
		}

		private JObject ClaimVideoBonus(Pirate me, JObject q)
		{
			Require(VideosLeft(me) > 0);
			me.Videos++;
			JToken placement = q["PlacementType"] ?? 0;
			string placed = placement.Type == JTokenType.Integer ? new[] { "MainscreenRV", "BottleRV", "DailyBonusRV", "OutOfSpinsRV" }.ElementAtOrDefault((int)placement) : (string)placement;
			int[] prizes = me.Shields < Economy.MaxShields ? new[] { 1, 2, 4, 5 } : new[] { 1, 2, 5 };
			int prize = placed == "OutOfSpinsRV" ? 2 : placed == "DailyBonusRV" ? 5 : prizes[_random.Next(prizes.Length)];
			long amount = prize == 1 ? 50000L * me.Level : prize == 2 ? Economy.SpinTick : 1;
			if (prize == 1)
			{
				me.Earn(amount);
			}
			me.Spins += prize == 2 ? (int)amount : 0;
			me.Shields += prize == 4 ? 1 : 0;
			me.SlotTokens += prize == 5 ? 1 : 0;
			return new JObject
			{
				["Prize"] = new JObject { ["PrizeType"] = prize, ["Amount"] = amount, ["TotalReceived"] = amount }, ["RemainingVideoBonuses"] = VideosLeft(me),
				["PlacementType"] = placement.Type == JTokenType.Integer ? placement : 0, ["TotalVideosWatched"] = me.Videos, ["AdProvider"] = "StandIn"
			};
		}

		/// <summary>The double hit's video is not held to the day's video limit (the client plays it whatever the cap); the double
		/// hit lasts until the next attack uses it up.</summary>
		private JObject DoubleHit(Pirate me, JObject q)
		{
			me.DoubleHitUntil = DateTime.UtcNow.AddMinutes(10);
			return new JObject();
		}

		private JObject Powerups(Pirate me)
		{
			int doubleHit = Math.Max(0, (int)(me.DoubleHitUntil - DateTime.UtcNow).TotalSeconds);
			int Remaining(string name) => me.PowerupsUntil.TryGetValue(name, out DateTime until) ? Math.Max(0, (int)(until - DateTime.UtcNow).TotalSeconds) : 0;
			return new JObject
			{
				["CashMultiplierPowerup"] = Economy.Powerup("CashMultiplier", 0, 3600, Remaining("CashMultiplier"), "Multiplier", 2),
				// Faster miners, once bought, stay.
				["MinersSpeedPowerup"] = new JObject(Economy.Powerup("MinersSpeed", 1, 3600, 0, "Multiplier", 2f)) { ["IsActive"] = me.PowerupsUntil.ContainsKey("MinersSpeed") },
				["SpinBarCapPowerup"] = Economy.Powerup("SpinCap", 2, 3600, Remaining("SpinCap"), "Cap", Economy.MaxSpins * 2),
				["SpinsRegenerationPowerup"] = Economy.Powerup("SpinRegeneration", 3, 3600, Remaining("SpinRegeneration"), "SpinsToAdd", Economy.SpinTick),
				["DoubleHitPowerup"] = Economy.Powerup("DoubleHit", 4, 600, doubleHit, "DoubleCashOnAttack", doubleHit > 0)
			};
		}

		private JObject ClaimTutorial(Pirate me, JObject q)
		{
			Require(!me.TutorialClaimed);
			me.TutorialClaimed = true;
			me.Spins += Economy.TutorialSpins;
			return new JObject();
		}
	}
}
