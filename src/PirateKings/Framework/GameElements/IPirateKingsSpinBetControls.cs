using System;
using RSG;

namespace PirateKings.Framework.GameElements
{
    public interface IPirateKingsSpinBetControls
    {
        event Action IncreaseBetRequest;
        event Action DecreaseBetRequest;

        IPromise SetSpinBetMultiplier(int spinBet, bool withEffect);

        void EnableBetControls();

        void DisableBetControls();

        void LockBetControls();

        void UnlockBetControls();
    }
}
