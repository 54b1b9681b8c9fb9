using System;
using PirateKings.Framework.DataTypes;
using PirateKings.Web_Service.ServerObjects.Wheel;

namespace PirateKings.Framework.Services
{
    public interface IWheelBetsController : IDisposable
    {
        int CurrentMaxBetMultiplier { get; }

        int CurrentBetMultiplier { get; }

        WheelBetMultiplier CurrentWheelBetMultiplier { get; }

        void SetNewWheelPrices(BetWheelsData newBetWheelsData);

        void ResetToDefaultBet(bool fakeUi = false);

        void SyncWheelVisualAfterSwitch();
    }
}
