using System;
using UnityEngine;

namespace PirateKings.Framework.Services
{
    public interface IPirateKingsButton
    {
        event Action OnAutoSpinActivate;
        event Action OnAutoSpinDeactive;

        bool IsSpinning { get; }

        Transform ButtonTransform { get; }

        void OnTransitionToWheelComplete();
    }
}
