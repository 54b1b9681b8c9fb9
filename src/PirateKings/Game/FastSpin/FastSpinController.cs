namespace PirateKings.Game.FastSpin
{
    public class FastSpinController : IFastSpinController
    {
        public bool IsFeatureFlagEnabled { get; private set; }
        public int MinAmountToFastSpin { get; private set; }
        public float MinSpinTimeSecs { get; private set; }

        public void SetupController(LoginResponse loginResponse)
        {
            IsFeatureFlagEnabled = loginResponse.Variables.fast_spin_enabled;
            MinAmountToFastSpin = loginResponse.Variables.fast_spin_min_spins;
            MinSpinTimeSecs = loginResponse.Variables.fast_spin_min_time_ms / 1000f;
        }

        public bool ShouldSpinFast(int currentSpinsAmount)
        {
            return IsFeatureFlagEnabled && currentSpinsAmount >= MinAmountToFastSpin;
        }
    }
}
