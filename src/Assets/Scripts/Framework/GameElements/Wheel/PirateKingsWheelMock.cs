/*
 * Implements IPirateKingsWheel without any wheel: UpdateWheel logs each segment's economy type and
 * Parameter1 at error level and returns a resolved promise, AdjustToIsland only logs, and the
 * badge methods do nothing. StartSpinning and EndSpinning are never raised and IsSpinning is never
 * set, so it stays false.
 */
using System;
using System.Text;
using PirateKings.Framework.DataTypes;
using RSG;
using UnityEngine;

namespace PirateKings.Framework.GameElements
{
	public class PirateKingsWheelMock : IPirateKingsWheel
	{
		public event Action<bool> StartSpinning;
		public event Action<WheelSegmentEconomy> EndSpinning;

		public bool IsSpinning
		{
			get;
			private set;
		}

		public IPromise UpdateWheel(WheelBetMultiplier multiplier, bool withEffect, bool betWasIncreased, bool isFeatureFlagOn)
		{
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            // Each entry is written as type=Parameter1 followed by a comma.
            foreach (var economy in multiplier.WheelSegmentEconomies)
            {
                stringBuilder.Append(economy.EconomyType + "=" + economy.Parameter1 + ",");
            }

            UnityEngine.Debug.LogError(":]> " + nameof(PirateKingsWheelMock) + "::" + nameof(UpdateWheel) + "(" + stringBuilder + ")");


			return Promise.Resolved();
		}

		public void AdjustToIsland(PlayerIsland island, WheelBetMultiplier economy, bool immediate, Promise<FinishIslandResponse> promise, FinishIslandResponse response)
		{
			UnityEngine.Debug.LogError(":]> " + nameof(PirateKingsWheelMock) + "::" + nameof(AdjustToIsland) + "()" );
		}

		public void SetMultiplierBadge(int multiplier, bool withEffects, bool isFeatureFlagOn) {}
        public void FakeBadgeRemovalOnSegments() { }
	}
}
