using PirateKings.Framework.DataTypes;
using RSG;

namespace PirateKings.Framework.GameElements
{
    public interface IPirateKingsWheel
    {
        void AdjustToIsland(PlayerIsland island, WheelBetMultiplier economy, bool immediate, Promise<FinishIslandResponse> promise, FinishIslandResponse response);

        void SetMultiplierBadge(int multiplier, bool withEffects, bool isFeatureFlagOn);

        void FakeBadgeRemovalOnSegments();

        IPromise UpdateWheel(WheelBetMultiplier multiplier, bool withEffects, bool betWasIncreased, bool isFeatureFlagOn);
    }
}
