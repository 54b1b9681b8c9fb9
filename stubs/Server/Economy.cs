// Stand-in for the Pirate Kings game server: its economy (wheel, prices, rewards, store catalogue, feature variables).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PirateKings.StandIn.Server
{
	internal static class Economy
	{
		public const int MaxSpins = 50;
		public const int SpinTick = 5;
		public const int SpinTickSeconds = 3600;
		public const int MaxShields = 3;
		public const int ItemMaxLevel = 5;
		public const int BuiltInIslands = 3;
		public const int Islands = 12;
		public const int ChestFreeSpins = 7;
		public const int VideoLimit = 10;
		public const int StealHintCap = 3;
		public const int RoiDays = 7;
		public const int TutorialSpins = 10;
		public const int InviteSpins = 25;
		public const float RepairModifier = 0.5f;
		public static readonly string[] Items = { "Building", "Animals", "Ships", "Nature", "Artifacts" };
		public static readonly int[] Bets = { 1, 2, 3, 5 };
		public static readonly string[] Avatars = { "1_common_pirate_avatar", "2_common_pirate_avatar", "3_common_pirate_avatar", "8_common_pirate_avatar", "4_rare_pirate_avatar", "5_rare_pirate_avatar", "6_special_pirate_avatar", "7_legendary_pirate_avatar" };
		public static readonly string[] AvatarLevels = { "Common", "Common", "Common", "Common", "Rare", "Rare", "Special", "Legendary" };
		public static readonly string[] GiftBoxes = { "cash", "spins", "coin" };

		private static readonly (string Type, long Value)[] Slots =
		{
			("Cash", 5000), ("Attack", 0), ("Cash", 20000), ("Shield", 0), ("Cash", 50000), ("Steal", 0),
			("Spins", 5), ("Cash", 10000), ("Attack", 0), ("Cash", 100000), ("Shield", 0), ("Golden", 250000)
		};

		public static JObject Variables(string shareGameLink)
		{
			return new JObject
			{
				["auto_spin_enabled"] = true, ["autospin_featureflag_android"] = true, ["autospin_min_island"] = 2,
				["autospin_ignition_time_ms"] = 1000, ["autospin_pre_ignition_time_ms"] = 500, ["fast_spin_enabled"] = true, ["fast_spin_min_spins"] = 100, ["fast_spin_min_time_ms"] = 800,
				["bet_wheels_featureflag"] = true, ["completed_island_unlock_level"] = 2, ["delay_before_enter_name"] = 1f,
				["fb_connect_cash_bonus"] = 100000, ["fb_connect_rank_point_bonus"] = 1, ["fb_connect_spin_bonus"] = 20,
				["fourth_shield_enabled"] = true, ["fourth_shield_tab_timer_seconds"] = 10f, ["friends_connector"] = true,
				["gifting_enabled"] = true, ["invite_all_spins_amount_bonus"] = InviteSpins, ["invite_spins_amount_bonus"] = 5,
				["is_out_of_spins_funnel_enabled"] = true, ["jdp_featureflag"] = true, ["is_wooden_chest_enabled_v277"] = true, ["loading_popup_timeout_ms"] = 10000,
				["localization_enabled"] = true, ["max_spins"] = MaxSpins, ["min_spins_for_wooden_chest"] = 5,
				["powerups_enabled"] = true, ["premium_slot_tokens_amount"] = 5, ["quests_enabled"] = true, ["rate_us_popup_level"] = 3,
				["rewarded_videos_limit"] = VideoLimit, ["share_game_dismiss_action_popup_sec"] = 5f, ["share_game_enabled"] = true, ["share_game_link"] = shareGameLink,
				["slot_treasure_open_free_spin_amount"] = ChestFreeSpins, ["spin_tick_amount"] = SpinTick,
				["spin_tick_duration_seconds"] = SpinTickSeconds, ["out_of_store_msg"] = "Leaving already? Take these spins with you!",
				["out_of_native_store_msg"] = "Changed your mind? Here is a bigger chest of gold!", ["upsale_msg"] = ""
			};
		}

		public static JObject Wheel(int level, int bet)
		{
			return new JObject { ["Slots"] = new JArray(Slots.Select((s, i) => new JObject { ["Id"] = i, ["Type"] = s.Type, ["Val"] = s.Type == "Spins" ? s.Value * bet : s.Value * level * bet })) };
		}

		public static JObject BetWheels(int level)
		{
			return new JObject { ["BetWheelsMinIslandlevel"] = 2, ["Wheels"] = new JArray(Bets.Select(b => new JObject { ["BetMultiplier"] = b, ["SpinCost"] = b, ["Wheel"] = Wheel(level, b) })) };
		}

		public static long BasePrice(int level, int item)
		{
			return 2500L * level * level * (item + 2);
		}

		public static JObject ShopPrices(int level)
		{
			return new JObject { ["BasePrices"] = new JArray(Enumerable.Range(0, 5).Select(i => BasePrice(level, i))), ["PriceSteps"] = new JArray(Enumerable.Repeat(0.6f, 5)) };
		}

		public static long ItemPrice(int level, int item, int itemLevel)
		{
			long price = (long)Math.Round(BasePrice(level, item) * (1 + 0.6f * (itemLevel - 1)));
			return price - price % 100;
		}

		public static long[] ProductionRates(int islandIndex)
		{
			return Enumerable.Repeat(10000L * (islandIndex + 1), 5).ToArray();
		}

		public static JObject CompletedEconomy(int islandIndex)
		{
			long cap = Enumerable.Range(0, islandIndex + 1).Sum(i => ProductionRates(i).Sum()) * 24;
			return new JObject { ["AbsoluteMaxClaim"] = cap, ["FormulaModifier"] = 1f, ["RelativeProductionRates"] = new JArray(ProductionRates(islandIndex)) };
		}

		public static long PirateUpgradePrice(int islandIndex, int wantedLevel)
		{
			long price = (long)Math.Ceiling(RoiDays * 24 * ProductionRates(islandIndex)[wantedLevel - 1] * 1f);
			return (long)Math.Round(price / 1000d) * 1000;
		}

		public static long CashRate(int islandIndex, int pirates)
		{
			return ProductionRates(islandIndex).Take(pirates).Sum();
		}

		public static long AttackGold(int level)
		{
			return 50000L * level;
		}

		public static long ChestPrice(int level)
		{
			return 500000L * level;
		}

		public static JObject Package(string id, string type, params long[] amounts)
		{
			return new JObject
			{
				["ID"] = id, ["BestValueIndex"] = amounts.Length - 1, ["BestSellerIndex"] = amounts.Length / 2,
				["Items"] = new JArray(amounts.Select((a, i) => new JObject { ["ID"] = string.Format("pk_{0}_{1}", id, i + 1), ["Amount"] = a, ["Type"] = type, ["PriceTier"] = i + 1 }))
			};
		}

		public static JObject Powerup(string name, int index, int duration, int remaining, string field, JToken value)
		{
			return new JObject
			{
				["PowerupName"] = name, ["Description"] = name, ["PremiumItemID"] = "pk_powerups_" + (index + 1), ["IndexAtStore"] = index,
				["DurationInSeconds"] = duration, ["RemainingSeconds"] = remaining, [field] = value
			};
		}

		public static JArray Prize(int position)
		{
			long amount = position == 1 ? 100 : position <= 3 ? 50 : 10;
			return new JArray(new JObject { ["Valuable"] = "Spins", ["Amount"] = amount });
		}

		public static JObject ShareTexts()
		{
			return new JObject
			{
				["AttackDamageTitle"] = "Attack!", ["AttackDamageShareText"] = "I damaged an island!", ["AttackDestroyTitle"] = "Destroyed!",
				["AttackDestroyText"] = "I destroyed an island!", ["AttackShieldTitle"] = "Blocked!", ["AttackShieldText"] = "My attack hit a shield.",
				["StealTitle"] = "Raid!", ["StealText"] = "I raided a pirate's treasure!", ["PromoPopupTitle"] = "Pirate Kings", ["PromoPopupText"] = "Join me in Pirate Kings!"
			};
		}
	}
}
