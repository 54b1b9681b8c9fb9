// Stand-in for the Pirate Kings game server: the endpoint table, login and the prelogin data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	public sealed partial class GameServer
	{
		private Dictionary<string, Func<Pirate, JObject, JObject>> Routes()
		{
			return new Dictionary<string, Func<Pirate, JObject, JObject>>(StringComparer.OrdinalIgnoreCase)
			{
				["v5.0/login"] = (p, q) => Login(q),
				["v5.0/spin/wheel"] = Spin,
				["v3.2/attack/random"] = (p, q) => Attack(p, Other(p, p.PendingTarget), q),
				["v4.0/attack/friend"] = (p, q) => Attack(p, Friend(p, (string)q["PlayerId"]), q),
				["v3.2/attack/revenge"] = (p, q) => Attack(p, Other(p, p.Revenge[Index(q["RevengeIndex"], p.Revenge.Count)]), q),
				["v3.2/attack/steal"] = Steal,
				["v3.5/incentivized/video/getStealHint"] = StealHint,
				["v4.0/island/upgrade"] = (p, q) => Build(p, q, false),
				["v5.0/island/repair"] = (p, q) => Build(p, q, true),
				["v5.1/island/finish"] = FinishIsland,
				["v4.1/island/sale/items"] = (p, q) => new JObject { ["Items"] = new JArray(SaleItems(p)), ["SaleId"] = SaleWindow() },
				["v3.2/island/completed/upgrade"] = UpgradeCompletedIsland,
				["v3.2/island/completed/claim"] = ClaimCompletedIslands,
				["v3.2/island/view/revenge"] = (p, q) => ViewIsland(Other(p, p.Revenge[Index(q["RevengeIndex"], p.Revenge.Count)])),
				["v4.0/island/view"] = (p, q) => ViewIsland(Other(p, (string)q["PlayerId"])),
				["v3.2/island/view/news"] = (p, q) => ViewIsland(Other(p, (string)p.News[Index(q["NewsIndex"], p.News.Count)].Item["ByWhom"]["SecretKey"])),
				["v3.2/spin/slot/get"] = (p, q) => new JObject { ["HasFreeSpin"] = HasFreeSlotSpin(p), ["SlotSpinTokens"] = p.SlotTokens },
				["v3.2/spin/slot"] = SlotSpin,
				["v3.2/slot/chest"] = OpenChest,
				["v3.5/incentivized/video/claimbonus"] = ClaimVideoBonus,
				["v4.3/powerups/DoubleHit"] = DoubleHit,
				["v3.6/powerups/getItems"] = (p, q) => Powerups(p),
				["v5.0/end/wheelTutorial"] = ClaimTutorial,
				["v3.2/stats/get"] = (p, q) => new JObject { ["Statistics"] = p.Stats },
				["v4.0/leaderboards/get"] = Leaderboard,
				["v4.0/friendsConnector/getFriends"] = GetFriends,
				["v4.0/friendsConnector/getPlayerByCode"] = PlayerByCode,
				["v4.0/friendsConnector/getFriendRequests"] = FriendRequests,
				["v4.0/friendsConnector/sendFriendRequest"] = SendFriendRequest,
				["v4.0/friendsConnector/approveFriendRequest"] = (p, q) => AnswerFriendRequest(p, (string)q["PlayerId"], true),
				["v4.0/friendsConnector/DeclineFriendRequest"] = (p, q) => AnswerFriendRequest(p, (string)q["PlayerId"], false),
				["v4.0/friendsConnector/removeFriend"] = RemoveFriend,
				["v4.0/links/getShareURL"] = (p, q) => new JObject { ["ShareUrl"] = Url + "invite/" + p.Code },
				["v3.2/change/referral"] = SetReferral,
				["v3.2/invite/complete"] = InviteBonus,
				["v3.6/gifting/getGiftData"] = GiftData,
				["v3.6/gifting/getGifts"] = GetGifts,
				["v3.6/gifting/sendGiftBox"] = SendGiftBox,
				["v3.6/gifting/claimGift"] = ClaimGift,
				["v3.6/gifting/sendFourthShield"] = SendFourthShield,
				["v6.0/tournaments/tournaments/get"] = Tournaments,
				["v5.0/tournaments/leaderboard/get"] = TournamentLeaderboard,
				["v5.0/tournaments/claim"] = ClaimTournament,
				["v4.2/quests/get"] = (p, q) => new JObject { ["Quests"] = new JArray(Quests(p)), ["CanSkip"] = true },
				["v4.2/quests/skip"] = (p, q) => new JObject { ["NewQuest"] = ReplaceQuest(p, Quest(p, (string)q["QuestId"])) },
				["v4.2/quests/claim"] = ClaimQuest,
				["v3.4/mypirates/get"] = PirateAvatars,
				["v3.4/mypirates/set"] = SetPirateAvatar,
				["v3.4/mypirates/buychest"] = BuyPirateAvatar,
				["v3.2/appstore"] = (p, q) => throw new Refusal("InvalidRequest"),
				["v3.2/googlestore"] = GooglePlayPurchase,
				["v3.2/facebook/purchase/init"] = FacebookPurchase,
				["v3.2/facebook/purchase/status"] = FacebookPurchaseStatus,
				["v3.2/shop/info"] = PremiumItemInfo,
				["v4.0/shop/saleshown"] = (p, q) => new JObject(),
				["v1.0/promoPopups/get"] = PromoPopups,
				["v3.5/set/language"] = SetLanguage,
				["v3.5/get/language"] = (p, q) => new JObject { ["Language"] = p.Language, ["ShareGame"] = Economy.ShareTexts(), ["WoodenChest"] = WoodenChest() },
				["v3.2/change/settings"] = ChangeSettings,
				["v3.2/change/name"] = ChangeName,
				["v3.2/change/notification"] = SetPush,
				["v3.3/change/attributiondata"] = SetAttributionData,
				["v3.2/cheat"] = (p, q) => throw new Refusal("InvalidRequest")
			};
		}

		private JObject Login(JObject q)
		{
			Require((int?)q["GameVersion"] >= MinimumClientVersion, "OldGameClient");
			string udid = (string)q["UDID"];
			string fbId = string.IsNullOrEmpty((string)q["FBID"]) ? null : (string)q["FBID"];
			Pirate me = (fbId == null ? null : Find(p => p.FbId == fbId)) ?? (udid == null ? null : Find(p => !p.IsRival && p.Udid == udid));
			bool isNew = me == null;
			me = me ?? NewPirate(udid, null, string.IsNullOrWhiteSpace((string)q["FBName"]) ? null : (string)q["FBName"]);
			me.Name = me.Name ?? "Pirate " + me.Code;
			bool fbBonus = fbId != null && me.FbId == null && !me.FbBonus;
			me.FbId = me.FbId ?? fbId;
			if (fbBonus)
			{
				me.FbBonus = true;
				me.Earn(100000);
				me.Spins += 20;
				me.RankPoints++;
			}
			foreach (string friendFbId in (q["FriendFBIDs"] as JArray)?.Values<string>() ?? Enumerable.Empty<string>())
			{
				Pirate friend = Find(p => p.FbId == friendFbId && p != me);
				if (friend != null)
				{
					Link(me, friend);
				}
			}
			me.Session = Guid.NewGuid().ToString("N");
			me.Language = (string)q["Language"] ?? me.Language;
			int days = (int)(DateTime.UtcNow - me.LastLogin).TotalDays;
			me.LastLogin = DateTime.UtcNow;
			me.Sessions++;
			Regenerate(me);
			AccrueBucket(me);
			int videosLeft = VideosLeft(me);
			var answer = new JObject
			{
				["Key"] = me.Key, ["SessionToken"] = me.Session, ["PlayerMetaData"] = me.Simple("Me"), ["Variables"] = Economy.Variables(Url + "invite/" + me.Code),
				["DynamicParameters"] = new JArray(new JObject { ["Name"] = "is_completed_islands_enabled", ["Value"] = "1" }, new JObject { ["Name"] = "sqs_tracking_url", ["Value"] = Url + TrackingQueue }), ["AttributionData"] = me.AppsFlyerId == null ? null : new JArray(new JObject { ["Name"] = "AppsFlyerID", ["Value"] = me.AppsFlyerId }),
				["Statistics"] = me.Stats, ["WorldVersions"] = new JArray(Enumerable.Repeat(1, Economy.Islands - Economy.BuiltInIslands)),
				["BetWheelsData"] = Economy.BetWheels(me.Level), ["WheelTutorial"] = me.TutorialClaimed ? null : new JObject { ["WheelTutorialEndSpins"] = Economy.TutorialSpins },
				["StoredAttackOrSteal"] = me.PendingSpin, ["PowerupsDataResponse"] = Powerups(me), ["IslandShopPrice"] = Economy.ShopPrices(me.Level),
				["PromotionalIconData"] = new JObject { ["Type"] = "PromoPopup", ["PromotionType"] = "Image", ["ContentImageURL"] = Texture("promo_icon"), ["TimerEnabled"] = true, ["RemainingTimeInSec"] = (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds },
				["PremiumStoreSaleType"] = "None", ["CompletedIslandEconomies"] = new JArray(Enumerable.Range(0, me.Level - 1).Select(Economy.CompletedEconomy)),
				["CompletedIslandsData"] = new JArray(me.Pirates.Select((n, i) => new JObject { ["IslandIndex"] = i, ["UpgradeLevel"] = n })),
				["CompletedIslandsROIDays"] = Economy.RoiDays, ["CurrentBucketCashAmount"] = me.Bucket, ["RepairItemPriceModifier"] = Economy.RepairModifier,
				["IsRepairModifierEnabled"] = true, ["RemainingVideoBonuses"] = videosLeft, ["RemainingWoodenChestBonuses"] = videosLeft,
				["RemainingSlotWoodenChestBonuses"] = videosLeft, ["RemainingOutOfSpinsWoodenChestBonuses"] = videosLeft,
				["RemainingStealHintRVCap"] = Economy.StealHintCap - me.StealHints, ["IncentivizedOfferSpinValue"] = Economy.SpinTick,
				["SlotSpinTokens"] = me.SlotTokens, ["HasFreeSlotSpin"] = HasFreeSlotSpin(me), ["FreeSlotSpinsCount"] = me.FreeSlotSpins,
				["IsConnectedToFacebook"] = me.FbId != null, ["DidReceiveFBBonus"] = fbBonus, ["DidReceiveInviteBonus"] = me.InviteBonus,
				["IsPushEnabled"] = me.Push, ["IsLocalPushEnabled"] = true, ["GeneratedName"] = isNew ? me.Name : null, ["ShortCode"] = me.Code,
				["JellyId"] = me.Id, ["SessionNumber"] = me.Sessions, ["DaysSinceLastLoggedIn"] = days,
				["SecondsSinceCreation"] = (long)(DateTime.UtcNow - me.Created).TotalSeconds, ["News"] = NewsJson(me, me.News.Count)
			};
			answer.Merge(StorePackages(me));
			answer["StoreNonPurchaseItem"] = new JObject { ["Type"] = "Spins", ["PremiumItem"] = answer["SpinUpsalePremiumPackage"]["Items"][0] };
			answer["NativeNonPurchaseItem"] = new JObject { ["Type"] = "Cash", ["PremiumItem"] = answer["CashUpsalePremiumPackage"]["Items"][0] };
			me.UnreadNews = 0;
			return answer;
		}

		private static JObject PreloginData()
		{
			return new JObject
			{
				["GameId"] = "PK", ["LogLevel"] = "Error", ["MaxLogMessageLength"] = 2000, ["IgnoredLogPhrases"] = new JArray(), ["TraceLogSize"] = 200,
				["TraceLogUnityLogLevel"] = "Error", ["CloudAnalyticsOn"] = true, ["LangGlobalFeatureOn"] = true, ["LangAndroidFeatureOn"] = true,
				["LangIOSFeatureOn"] = true, ["LangWebFeatureOn"] = true
			};
		}

		private JObject WoodenChest()
		{
			return new JObject { ["NavText"] = "Free chest", ["MenuText"] = "Watch a video for a free chest", ["NavBackgroundImage"] = Texture("free_chest_nav"), ["MenuBackgroundImage"] = Texture("free_chest_menu") };
		}
	}
}
