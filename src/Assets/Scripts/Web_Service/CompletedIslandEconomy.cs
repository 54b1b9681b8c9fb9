/*
 * Holds one completed island's economy numbers and derives upgrade prices and per-hour cash rates
 * from them. A price scales the wanted level's incremental production rate by ROI days, 24 and
 * FormulaModifier. A cash rate is the running sum of the incremental rates up to a level. That sum
 * is built on first use and cached, then scaled on each call by an active miners-speed powerup
 * when the login variables enable powerups.
 */
using UnityEngine;
using MideRel;

/// <summary>
/// Holds economy data for a single "completed" island
/// </summary>
namespace Assets.Scripts.Web_Service
{
	public class CompletedIslandEconomy
	{
		public long AbsoluteMaxClaim;
		public float FormulaModifier;
		/// <summary>
		/// Needs at least five entries; entry i is the rate added when moving to upgrade level i+1.
		/// </summary>
		public long[] RelativeProductionRates;
		/// <summary>
		/// Built once from RelativeProductionRates, so later edits to that array are not reflected
		/// here.
		/// </summary>
		private long[] _absoluteProductionRates;

		public long GetUpgradePrice(int wantedLevel, int roiDaysFormulaModifier)
		{
			if (wantedLevel < 1 || wantedLevel > 5)
				return 0;

			// The int product roiDays*24 is widened by the long rate, and FormulaModifier turns it
			// into a float before Ceil. For example, 10 days, rate 50 and modifier 1.5 give 18000,
			// which then goes to RoundLong with 1000.
			long price = ((long)Mathf.Ceil(roiDaysFormulaModifier * 24 * RelativeProductionRates[wantedLevel - 1] * FormulaModifier)).RoundLong(1000);
			return price;
		}

		public long GetCashRate(int upgradeLevel)
		{
			if (_absoluteProductionRates == null)
			{
				_absoluteProductionRates = new long[5];
				_absoluteProductionRates[0] = RelativeProductionRates[0];

				// Builds cumulative rates, so {10,20,30,40,50} become {10,30,60,100,150}.
				for (int i = 1; i < 5; ++i)
				{
					_absoluteProductionRates[i] = _absoluteProductionRates[i - 1] + RelativeProductionRates[i];
				}
			}

			// The cache is built before this check, so even an invalid level fills it.
			if (upgradeLevel < 1 || upgradeLevel > 5)
				return 0;

			long rate = _absoluteProductionRates[upgradeLevel - 1];

			if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
				rate = (long)(rate * GetMinersPowerupMultiplier());

			return rate;
		}

		private float GetMinersPowerupMultiplier()
		{
			float multiplier = 1f;

			// Outside gameplay no powerup applies, so the multiplier stays at 1.
			if (JellyServiceLocator.GameplayContext == null)
				return multiplier;

			var powerupsManager = JellyServiceLocator.PowerupManager;

			var minersSpeedPowerup =
				powerupsManager.GetPowerUp(PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType.MinersSpeed) as
				PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups.MinersSpeedPowerup;

			// The `as` cast yields null for any other powerup type, which counts as inactive.
			bool isPowerupActive = minersSpeedPowerup != null && minersSpeedPowerup.IsActive;
			if (isPowerupActive)
				multiplier = minersSpeedPowerup.Multiplier;

			return multiplier;
		}
	}
}
