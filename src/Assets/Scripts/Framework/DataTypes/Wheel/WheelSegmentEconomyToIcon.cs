/*
 * Serializable pair of a wheel economy type and its icon sprite, set in the inspector.
 */
using System;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    [Serializable]
    public class WheelSegmentEconomyToIcon
    {
        [SerializeField]
        public WheelEconomyType EconomyType;
        [SerializeField]
        public Sprite EconomyIcon;
    }
}
