// Stand-in for the Pirate Kings game server: tournaments, quests, pirate avatars, the store catalogue, promotions and settings.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer
	{
		private static readonly string[] QuestTypes = { "Killer", "Robber", "Other" };

		private long CurrentTournament()
		{
			return (DateTime.UtcNow - _started).Ticks / TournamentLength.Ticks;
		}

		private long TournamentNumber(JObject q)
		{
			string id = (string)q["TournamentId"] ?? "";
			long number;
			Require(id.StartsWith("T") && long.TryParse(id.Substring(1), out number) && number <= CurrentTournament());
			return long.Parse(id.Substring(1));
		}

		private void Score(Pirate me, string action, int points)
		{
			long number = CurrentTournament();
			me.Scores[number] = me.Scores.TryGetValue(number, out long score) ? score + points : points;
			me.Earned.Add(new JObject { ["TournamentId"] = "T" + number, ["EarnedPoints"] = points, ["DetailedAction"] = action });
		}

		private int RemainingSeconds(long number)
		{
			return Math.Max(0, (int)(_started + TimeSpan.FromTicks(TournamentLength.Ticks * (number + 1)) - DateTime.UtcNow).TotalSeconds);
		}

		private Pirate[] Ranking(long number)
		{
			return _pirates.Where(p => p.Scores.ContainsKey(number)).OrderByDescending(p => p.Scores[number]).ToArray();
		}

		private JObject Tournaments(Pirate me, JObject q)
		{
			long current = CurrentTournament();
			var numbers = me.Scores.Keys.Where(n => n < current && !me.ClaimedTournaments.Contains(n)).Append(current);
			return new JObject
			{
				["Tournaments"] = new JArray(numbers.Select(n => new JObject
				{
					["TournamentId"] = "T" + n, ["Description"] = "Attack, raid and spin golden wedges for points", ["MinScoreForEntry"] = 0,
					["RemaningTimeInSec"] = RemainingSeconds(n), ["ShowTimerBeforeTournamentEndedInSec"] = 3600, ["IsTournamentClaimed"] = false,
					["LeaderboardStatus"] = new JObject { ["LeaderboardId"] = "T" + n, ["PlayerScore"] = me.Scores.TryGetValue(n, out long s) ? s : 0 },
					["TournamentDynamicData"] = new JObject
					{
						["AssetBundleId"] = "tournament", ["AssetBundleVer"] = 1, ["TournamentActions"] = new JArray(
							Action("Attack", ("Damage", 10), ("Shield", 5)), Action("Steal", ("Raid", 20), ("Cash King", 40)), Action("Golden", ("Golden wedge", 50)))
					}
				}))
			};
		}

		private static JObject Action(string type, params (string Description, int Amount)[] infos)
		{
			return new JObject { ["ActionType"] = type, ["ActionInfo"] = new JArray(infos.Select(i => new JObject { ["Description"] = i.Description, ["Amount"] = i.Amount })) };
		}

		private JObject TournamentLeaderboard(Pirate me, JObject q)
		{
			long number = TournamentNumber(q);
			Pirate[] ranking = Ranking(number);
			bool ended = number < CurrentTournament() && ranking.Contains(me);
			return new JObject
			{
				["TournamentId"] = "T" + number, ["RemaningTimeInSec"] = RemainingSeconds(number),
				["Leaderboard"] = new JObject
				{
					["LeaderboardId"] = "T" + number,
					["Positions"] = new JArray(ranking.Select(p => new JObject { ["PlayerId"] = p.Id, ["FBID"] = p.FbId, ["Avatar"] = p.Avatar, ["PlayerName"] = p.Name, ["Score"] = p.Scores[number] })),
					["LeaderBoardPositionPrize"] = new JArray(Prize("1st", "Equal", 1, 0), Prize("2nd - 3rd", "Between", 2, 3), Prize("4th and on", "GreaterThanOrEqual", 4, 0))
				},
				["GiftInformation"] = new JObject { ["EndedTournamentPrize"] = ended ? Economy.Prize(Array.IndexOf(ranking, me) + 1) : new JArray() }
			};
		}

		private static JObject Prize(string name, string position, int from, int to)
		{
			return new JObject { ["Name"] = name, ["PositionOperator"] = position, ["PositionOperatorValue1"] = from, ["PositionOperatorValue2"] = to, ["GiftValuablesAmount"] = Economy.Prize(from) };
		}

		private JObject ClaimTournament(Pirate me, JObject q)
		{
			long number = TournamentNumber(q);
			int position = Array.IndexOf(Ranking(number), me) + 1;
			Require(number < CurrentTournament() && position > 0 && me.ClaimedTournaments.Add(number));
			me.Gifts.Add(new Gift { From = "T" + number, Source = "Tournament", Valuables = Economy.Prize(position) });
			return new JObject();
		}

		private JObject[] Quests(Pirate me)
		{
			foreach (string type in QuestTypes.Where(t => me.Quests.All(q => (string)q["Type"] != t)))
			{
				int goal = type == "Killer" ? 3 : type == "Robber" ? 2 : 20;
				string[] reward = type == "Killer" ? new[] { "Spin", "10" } : type == "Robber" ? new[] { "Cash", (200000L * me.Level).ToString() } : new[] { "DailyCoin", "1" };
				me.Quests.Add(new JObject
				{
					["QuestId"] = Guid.NewGuid().ToString("N"), ["Type"] = type, ["QuestReward"] = new JObject { ["RewardType"] = reward[0], ["Amount"] = long.Parse(reward[1]) },
					["Name"] = type == "Killer" ? "Cannoneer" : type == "Robber" ? "Raider" : "Wheel master",
					["Description"] = type == "Killer" ? "Attack 3 islands" : type == "Robber" ? "Raid 2 islands" : "Spin the wheel 20 times",
					["QuestProgress"] = 0, ["QuestGoal"] = goal
				});
			}
			return me.Quests.ToArray();
		}

		private JObject Quest(Pirate me, string id)
		{
			JObject quest = Quests(me).FirstOrDefault(q => (string)q["QuestId"] == id);
			Require(quest != null);
			return quest;
		}

		private JObject ReplaceQuest(Pirate me, JObject quest)
		{
			me.Quests.Remove(quest);
			return Quests(me).First(q => (string)q["Type"] == (string)quest["Type"]);
		}

		private void Progress(Pirate me, string type)
		{
			JObject quest = Quests(me).First(q => (string)q["Type"] == type);
			quest["QuestProgress"] = Math.Min((int)quest["QuestGoal"], (int)quest["QuestProgress"] + 1);
		}

		private JObject ClaimQuest(Pirate me, JObject q)
		{
			JObject quest = Quest(me, (string)q["QuestId"]);
			Require((int)quest["QuestProgress"] >= (int)quest["QuestGoal"]);
			long amount = (long)quest["QuestReward"]["Amount"];
			switch ((string)quest["QuestReward"]["RewardType"])
			{
				case "Cash":
					me.Earn(amount);
					break;
				case "Spin":
					me.Spins += (int)amount;
					break;
				case "DailyCoin":
					me.SlotTokens += (int)amount;
					break;
				default:
					me.RankPoints += (int)amount;
					break;
			}
			return new JObject { ["NewQuest"] = ReplaceQuest(me, quest) };
		}

		private JObject PirateAvatars(Pirate me, JObject q)
		{
			bool hasAll = me.Owned.Count == Economy.Avatars.Length;
			return new JObject
			{
				["Avatars"] = new JArray(Economy.Avatars.Select((id, i) => new JObject { ["Id"] = id, ["Level"] = Economy.AvatarLevels[i], ["IsOwned"] = me.Owned.Contains(id), ["Version"] = 1, ["Pos"] = i })),
				["BuyChestButton"] = new JObject { ["BgUrl"] = Texture("chest_bg"), ["BannerUrl"] = Texture("chest_banner"), ["BtnUrl"] = Texture("chest_button"), ["BtnTxt"] = "Open", ["Label"] = "Pirate chest", ["Price"] = Economy.ChestPrice(me.Level) },
				["HasAllPirates"] = hasAll, ["CanBuyChest"] = !hasAll, ["PirateCreditsAmount"] = me.PirateCredits
			};
		}

		private JObject SetPirateAvatar(Pirate me, JObject q)
		{
			Require(me.Owned.Contains((string)q["PirateAvatar"]));
			me.Avatar = (string)q["PirateAvatar"];
			return new JObject { ["PirateAvatar"] = me.Avatar };
		}

		private JObject BuyPirateAvatar(Pirate me, JObject q)
		{
			long price = Economy.ChestPrice(me.Level);
			Require(me.Cash >= price, "NotEnoughCash");
			me.Cash -= price;
			// A chest holds a pirate the player lacks; with every pirate collected there is no chest to buy.
			string[] lacking = Economy.Avatars.Where(a => !me.Owned.Contains(a)).ToArray();
			Require(lacking.Length > 0);
			string id = lacking[_random.Next(lacking.Length)];
			int index = Array.IndexOf(Economy.Avatars, id);
			bool isNew = me.Owned.Add(id);
			long credit = isNew ? 0 : 10;
			me.PirateCredits += credit;
			return new JObject
			{
				["IsNew"] = isNew, ["Level"] = Economy.AvatarLevels[index], ["PirateAvatar"] = id, ["DuplicateAvatarId"] = isNew ? null : id, ["Version"] = 1, ["ChestID"] = 1,
				["HasAllPirates"] = me.Owned.Count == Economy.Avatars.Length, ["TotalPirateCredits"] = me.PirateCredits, ["PirateCreditsAmount"] = me.PirateCredits,
				["CreditAdded"] = credit, ["Origin"] = "Buy"
			};
		}

		private JObject StorePackages(Pirate me)
		{
			return new JObject
			{
				["CashStorePremiumPackage"] = Economy.Package("cash_store", "Cash", 1000000, 5000000, 20000000),
				["SpinStorePremiumPackage"] = Economy.Package("spin_store", "Spins", 50, 250, 1000),
				["OutOfCashPremiumPackage"] = Economy.Package("out_of_cash", "Cash", 1000000, 5000000),
				["OutOfSpinsPremiumPackage"] = Economy.Package("out_of_spins", "Spins", 50, 250),
				["SlotTokensPremiumPackage"] = Economy.Package("slot_tokens", "SlotSpins", 5, 20),
				["CashUpsalePremiumPackage"] = Economy.Package("cash_upsale", "Cash", 5000000),
				["SpinUpsalePremiumPackage"] = Economy.Package("spin_upsale", "Spins", 250),
				["PowerupsPremiumPackage"] = Economy.Package("powerups", "Powerup", 1, 1, 1, 1),
				["SpecialOfferPremiumPackage"] = new JObject
				{
					["ImageURL"] = Texture("special_offer"), ["IsTimeLimited"] = true, ["RemainingTime"] = 86400 - (int)(DateTime.UtcNow - DateTime.UtcNow.Date).TotalSeconds, ["PremiumItemID"] = "pk_special_offer",
					["BundleItems"] = new JArray(new JObject { ["Valuable"] = "Cash", ["Amount"] = 1000000L * me.Level }, new JObject { ["Valuable"] = "Spins", ["Amount"] = 100 }),
					["PriceTier"] = 5, ["SendPushMinutesBeforeEnds"] = 60, ["EndingPushMessage"] = "The special offer ends soon!",
					["ButtonColorA"] = "#F2C14E", ["ButtonColorB"] = "#C0841A", ["StrokeColor"] = "#5A3A0C"
				}
			};
		}

		private JObject PremiumItem(Pirate me, string id)
		{
			JObject packages = StorePackages(me);
			JObject item = packages.Properties().Select(p => p.Value["Items"]).Where(i => i != null).SelectMany(i => i).Cast<JObject>().FirstOrDefault(i => (string)i["ID"] == id);
			JObject offer = (JObject)packages["SpecialOfferPremiumPackage"];
			Require(item != null || id == (string)offer["PremiumItemID"]);
			return item ?? new JObject { ["ID"] = id, ["Type"] = "SpecialOfferBundle", ["BundleItems"] = offer["BundleItems"] };
		}

		/// <summary>A Google Play purchase: the receipt (its JSON, the separator, its signature) must be for the item, purchased,
		/// and not used before; then the goods are the player's.</summary>
		private JObject GooglePlayPurchase(Pirate me, JObject q)
		{
			string id = (string)q["ItemId"];
			string receipt = ((string)q["ReceiptSignature"] ?? "").Split(new[] { "-!-!-!" }, StringSplitOptions.None)[0];
			JObject order = receipt.StartsWith("{") ? JObject.Parse(receipt) : new JObject();
			Require((string)order["productId"] == id && (int?)order["purchaseState"] == 0 && me.Orders.Add((string)order["orderId"] ?? ""));
			return Grant(me, id);
		}

		private JObject Grant(Pirate me, string id)
		{
			JObject item = PremiumItem(me, id);
			var goods = item["BundleItems"]?.Cast<JObject>() ?? new[] { new JObject { ["Valuable"] = item["Type"], ["Amount"] = item["Amount"] } };
			foreach (JObject good in goods.ToArray())
			{
				long amount = (long)good["Amount"];
				switch ((string)good["Valuable"])
				{
					case "Cash":
						me.Earn(amount);
						break;
					case "Spins":
						me.Spins += (int)amount;
						break;
					case "SlotSpins":
					case "SlotMachineCoin":
						me.SlotTokens += (int)amount;
						break;
					case "Shield":
						me.Shields = Math.Min(Economy.MaxShields, me.Shields + (int)amount);
						break;
					case "Powerup":
						JObject powerup = Powerups(me).Properties().Select(p => (JObject)p.Value).First(p => (string)p["PremiumItemID"] == id);
						me.PowerupsUntil[(string)powerup["PowerupName"]] = DateTime.UtcNow.AddSeconds((int)powerup["DurationInSeconds"]);
						break;
					default:
						throw new Refusal("InvalidRequest");
				}
			}
			return new JObject { ["PremiumItemId"] = id, ["PurchaseType"] = item["Type"], ["Result"] = "OK" };
		}

		private JObject PremiumItemInfo(Pirate me, JObject q)
		{
			JObject item = PremiumItem(me, (string)q["ItemId"]);
			return new JObject { ["PremiumItemId"] = item["ID"], ["PurchaseType"] = item["Type"], ["RemainingSeconds"] = 0 };
		}

		private JObject PromoPopups(Pirate me, JObject q)
		{
			var popups = new[] { me.Gifts.Any(g => !g.Claimed) ? "Gifts" : null, me.Spins < Economy.SpinTick ? "SpinStore" : null, "Tournament" }.Where(t => t != null)
				.Select(t => new JObject { ["PromotionId"] = t.ToLowerInvariant(), ["PromotionalPopupType"] = t, ["BackgroundType"] = "Black", ["ContentImageURL"] = Texture("promo_" + t.ToLowerInvariant()), ["ActionButtonImageURL"] = Texture("promo_button") }).ToArray();
			return new JObject { ["PopupA"] = popups[0], ["PopupB"] = popups.ElementAtOrDefault(1) };
		}

		private JObject SetLanguage(Pirate me, JObject q)
		{
			Require(!string.IsNullOrEmpty((string)q["Language"]));
			me.Language = (string)q["Language"];
			return new JObject { ["ShareGame"] = Economy.ShareTexts(), ["WoodenChest"] = WoodenChest() };
		}

		private JObject ChangeSettings(Pirate me, JObject q)
		{
			byte flag, face = 0;
			Require(byte.TryParse((string)q["NewFlag"], out flag) && byte.TryParse((string)q["NewAvatar"], out face));
			me.Flag = flag;
			me.Face = face;
			return new JObject();
		}

		private JObject ChangeName(Pirate me, JObject q)
		{
			string name = ((string)q["NewName"] ?? "").Trim();
			byte face = 0;
			Require(name.Length > 0 && name.Length <= 20 && byte.TryParse((string)q["NewAvatar"], out face));
			Require(Others(me).All(p => !string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)), "NameAlreadyInUse");
			me.Name = name;
			me.Face = face;
			return new JObject();
		}

		private JObject SetPush(Pirate me, JObject q)
		{
			bool enabled;
			Require(bool.TryParse((string)q["IsEnabled"], out enabled));
			me.Push = enabled;
			return new JObject();
		}

		private JObject SetAttributionData(Pirate me, JObject q)
		{
			me.AppsFlyerId = (string)q["AppsFlyerID"];
			return new JObject();
		}

		private JObject FacebookPurchase(Pirate me, JObject q)
		{
			string id = (string)PremiumItem(me, (string)q["PremiumItemId"])["ID"];
			string purchase = Guid.NewGuid().ToString("N");
			me.FacebookPurchases[purchase] = id;
			return new JObject { ["PurchaseID"] = purchase };
		}

		/// <summary>A Facebook payment's state, as Facebook's payments record tells the server: paid once, then the goods are the player's.</summary>
		private JObject FacebookPurchaseStatus(Pirate me, JObject q)
		{
			string purchase = (string)q["PurchaseId"] ?? "";
			Require(me.FacebookPurchases.TryGetValue(purchase, out string id) && Facebook.Unity.FB.Canvas.IsPaid(purchase));
			me.FacebookPurchases.Remove(purchase);
			return Grant(me, id);
		}

		private JObject PromoCode(Pirate me, JObject q)
		{
			throw new Refusal("InvalidRequest");
		}
	}
}
