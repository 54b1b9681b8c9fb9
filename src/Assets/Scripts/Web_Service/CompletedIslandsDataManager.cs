/*
 * Keeps static lists of completed-island economies and per-island upgrade records, and uses them
 * to compute the total passive cash rate and the current cash bucket. Init or
 * RegisterAdditionalEconomy fills the lists, and RegisterCompletedIslandLevelUp raises levels.
 * Each of these sets _needCashRateUpdate, so GetTotalCashRate recomputes once and then serves a
 * cache. The bucket is extrapolated from the last server amount and its local timestamp at that
 * total rate, then clamped. Public methods take 1-based island numbers and decrement them, while
 * private lookups use the 0-based index as a position in _economies.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;

namespace Assets.Scripts.Web_Service
{
	public static class CompletedIslandsDataManager
	{
		private static List<CompletedIslandData> _completedIslandsData;
		/// <summary>
		/// A list position equals the 0-based island index, because GetCompletedIslandEconomy
		/// indexes it directly.
		/// </summary>
		private static List<CompletedIslandEconomy> _economies;
		private static int _completedIslandsROIDays;
		private static long _lastServerCashBucketAmount;
		private static DateTime _lastServerCashBucketTime;
		/// <summary>
		/// Indices already reported, so a missing economy is logged once rather than on every
		/// recompute.
		/// </summary>
		private static HashSet<int> _missingIslandEconomies = new HashSet<int>();

		// cashRate caching per server time update since online play has a small but noticeable performance hit
		private static long _cachedCashRate = 0;
		private static bool _needCashRateUpdate = true; // set to true to recalculate the cash rate

		/// <summary>
		/// Replaces every list, forces a rate recompute and restarts the bucket clock from now.
		/// </summary>
		public static void Init(List<CompletedIslandEconomy> economies, int completedIslandsROIDays, List<CompletedIslandData> completedIslandsData, long lastServerCashBucketAmount)
		{
			_economies = economies;
			_completedIslandsROIDays = completedIslandsROIDays;
			_completedIslandsData = completedIslandsData;
			_needCashRateUpdate = true;
			UpdateServerCashBucketAmount(lastServerCashBucketAmount);
		}

		public static void UpdateCashRate()
		{
			_needCashRateUpdate = true;
		}

		public static void UpdateServerCashBucketAmount(long serverAmount)
		{
			_lastServerCashBucketAmount = serverAmount;
			// Elapsed time in GetCurrentBucketCashAmount is measured from this local-clock stamp.
			_lastServerCashBucketTime = DateTime.Now;
		}

		public static long GetCurrentBucketCashAmount()
		{
			long totalCashRate = GetTotalCashRate();
			if (totalCashRate == 0)
				return _lastServerCashBucketAmount;

			// For example, 1000 from the server plus 30 minutes at 200 per hour gives 1000 +
			// 0.5*200 = 1100.
			long cash = _lastServerCashBucketAmount + (long)((DateTime.Now - _lastServerCashBucketTime).TotalHours * totalCashRate);

			var maxBucketCap = GetAbsoluteMaxBucketCap();
			if (cash > maxBucketCap)
				return maxBucketCap;
			else if (cash < 0)
				return 0;
			else
				return cash;
		}

		public static long GetAbsoluteMaxBucketCap()
		{
			if (_economies == null || _economies.Count == 0)
				return 0;

			// Only the last economy's AbsoluteMaxClaim sets the cap.
			return _economies[_economies.Count - 1].AbsoluteMaxClaim;
		}

		public static void RegisterCompletedIslandLevelUp(byte islandIndex)
		{
			// Converts the 1-based island number to the 0-based index used by the records.
			islandIndex--;
			// _economies.Count == _completedIslandsData.Count == (Islands Completed)
			// so when you buy the ship to go to island 5, _economies.Count == 4
			if (islandIndex >= _economies.Count)
				return;

			if (_completedIslandsData == null)
				_completedIslandsData = new List<CompletedIslandData>();

			var completedIslandData = GetCompletedIslandData(islandIndex);
			if (completedIslandData == null)
			{
				// The first level-up of an island without a record creates it at level 1.
				_completedIslandsData.Add(new CompletedIslandData(islandIndex, 1));
			}
			else
			{
				// Levels stop at 5, matching the 1–5 range the economy accepts.
				if (completedIslandData.UpgradeLevel < 5)
					completedIslandData.UpgradeLevel++;
			}

			_needCashRateUpdate = true;
		}

		public static void RegisterAdditionalEconomy(CompletedIslandEconomy economy, byte islandIndex)
		{
			islandIndex--;
			if (_economies == null)
				_economies = new List<CompletedIslandEconomy>();
			if (_completedIslandsData == null)
				_completedIslandsData = new List<CompletedIslandData>();

			_economies.Add(economy);
			// Starts at level 0, for which GetCashRate returns 0, so the island adds no cash until
			// it is upgraded.
			_completedIslandsData.Add(new CompletedIslandData(islandIndex, 0));

			_needCashRateUpdate = true;
		}

		public static byte GetCompletedIslandUpgradeLevel(int islandIndex)
		{
			islandIndex--;
			var completedIsland = GetCompletedIslandData(islandIndex);
			if (completedIsland == null)
				return 0;

			return completedIsland.UpgradeLevel;
		}

		/// <summary>
		/// We do not use a Dictionary due to the small amount of items to go over
		/// </summary>
		/// <param name="islandIndex">Index of the island</param>
		/// <returns></returns>
		private static CompletedIslandData GetCompletedIslandData(int islandIndex)
		{
			if (_completedIslandsData == null)
				return null;

			// A linear scan, where the first record with a matching index wins.
			foreach (CompletedIslandData island in _completedIslandsData)
			{
				if (island.IslandIndex == islandIndex)
					return island;
			}
			return null;
		}

		public static int GetTotalPirateAmount()
		{
			if (_completedIslandsData == null || _completedIslandsData.Count == 0)
				return 0;

			int total = 0;
			var ckmClient = JellyServiceLocator.CkmClient;
			foreach (var completedIslandData in _completedIslandsData)
			{

				// Only indices below Level - 1 count; with Level 5, indices 0–3 are included.
				if (completedIslandData.IslandIndex >= ckmClient.LatestPlayerIslandImage.Level - 1)
					continue;

				var economy = GetCompletedIslandEconomy(completedIslandData.IslandIndex);
				if (economy == null)
				{
					Debugger.Log(string.Format("Couldn't find economy for island {0}!", completedIslandData.IslandIndex), Debugger.LogLevelType.Warn);
					continue;
				}
				// The pirate total is the sum of upgrade levels across the counted islands.
				total += completedIslandData.UpgradeLevel;
			}

			return total;
		}

		public static long GetTotalCashRate()
		{
			// We can use cache since the cash rates should only change via UpgradeLevel or Powerup activation
			if (_needCashRateUpdate == false)
				return _cachedCashRate;

			// An empty list returns 0 without caching, so the flag stays set and the next call
			// checks again.
			if (_completedIslandsData == null || _completedIslandsData.Count == 0)
				return 0;

			long total = 0;
			var ckmClient = JellyServiceLocator.CkmClient;
			foreach (var completedIslandData in _completedIslandsData)
			{

				// Uses the same island cut-off as GetTotalPirateAmount.
				if (completedIslandData.IslandIndex >= ckmClient.LatestPlayerIslandImage.Level - 1)
					continue;

				var economy = GetCompletedIslandEconomy(completedIslandData.IslandIndex);
				if (economy == null)
				{
					// The HashSet keeps the error log to one entry per missing index.
					if (!_missingIslandEconomies.Contains(completedIslandData.IslandIndex))
					{
						_missingIslandEconomies.Add(completedIslandData.IslandIndex);
						Debugger.Log(string.Format("Received island index {0} with a list of {1} economies.", completedIslandData.IslandIndex, _economies.Count), Debugger.LogLevelType.Error);
					}

					continue;
				}

				total += economy.GetCashRate(completedIslandData.UpgradeLevel);
			}

			// The cache also fixes the powerup multiplier in place, so a powerup change needs
			// UpdateCashRate to take effect.
			_cachedCashRate = total;
			_needCashRateUpdate = false;
			return total;
		}

		public static long GetUpgradePrice(int islandIndex, int wantedUpgradeLevel)
		{
			islandIndex--;
			var economy = GetCompletedIslandEconomy(islandIndex);
			// A missing economy returns -1, and an out-of-range level returns 0.
			if (economy == null)
				return -1;

			if (wantedUpgradeLevel < 1 || wantedUpgradeLevel > 5)
			{
				Debugger.Log(string.Format("Tried to get price for invalid upgrade level {0}", wantedUpgradeLevel), Debugger.LogLevelType.Error);
				return 0;
			}

			return economy.GetUpgradePrice(wantedUpgradeLevel, _completedIslandsROIDays);
		}

		public static long GetRelativeProductionRate(byte islandIndex, int upgradeLevel)
		{
			islandIndex--;
			// Turns the level into a 0-based array index; levels above 5 log an error and return
			// -1.
			upgradeLevel--;
			if (upgradeLevel > 4)
			{
				Debugger.Log(string.Format("Received upgrade level {0}!", upgradeLevel), Debugger.LogLevelType.Error);
				return -1;
			}

			var economy = GetCompletedIslandEconomy(islandIndex);
			if (economy == null)
				return -1;

			// Returns the incremental rate for that level, not the cumulative one.
			return economy.RelativeProductionRates[upgradeLevel];
		}

		public static long GetIslandProductionRate(byte islandIndex, int upgradeLevel)
		{
			islandIndex--;
			var economy = GetCompletedIslandEconomy(islandIndex);
			if (economy == null)
				return -1;

			// Returns the cumulative rate, including any active powerup multiplier.
			return economy.GetCashRate(upgradeLevel);
		}

		private static CompletedIslandEconomy GetCompletedIslandEconomy(int islandIndex)
		{
			if (_economies == null)
			{
				Debugger.Log(string.Format("Received island index {0} with a null economy list.", islandIndex), Debugger.LogLevelType.Error);
				return null;
			}
			// An out-of-range index returns null without logging, and callers treat that as a
			// missing economy.
			if (islandIndex >= _economies.Count)
			{
				return null;
			}
			return _economies[islandIndex];
		}
	}
}
