/*
 * Set up from the LoginResponse; ShouldSpinFast then decides from the current spins amount whether
 * to fast-spin.
 */
namespace PirateKings.Game.FastSpin
{
    public interface IFastSpinController
    {
        bool IsFeatureFlagEnabled { get; }
        int MinAmountToFastSpin { get; }
        float MinSpinTimeSecs {  get; }

        void SetupController(LoginResponse loginResponse);
        bool ShouldSpinFast(int currentSpinsAmount);
    }
}
