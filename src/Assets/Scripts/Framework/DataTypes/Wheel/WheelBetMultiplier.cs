/*
 * Holds one bet level of the wheel: its multiplier, what a spin costs at that level, and one
 * WheelSegmentEconomy built from each slot of economy data, in slot order. Callers look up a
 * segment's economy by slot id.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    public class WheelBetMultiplier
    {
        public int Multiplier { get; private set; }

        public int SpinsCost { get; private set; }

        public WheelSegmentEconomy[] WheelSegmentEconomies { get; private set; }

        public WheelBetMultiplier(int multiplier, int spinsCost, WheelEconomyDataSlot[] wheelSlots)
        {
            Multiplier = multiplier;
            SpinsCost = spinsCost;

            WheelSegmentEconomies = CreateEconomies(wheelSlots);
        }

        /// <summary>
        /// This is a linear search: the first economy whose SlotId matches wins, and an unknown id
        /// yields the default value, so callers must handle a missing result.
        /// </summary>
        public WheelSegmentEconomy GetEconomyById(int slotId)
        {
            WheelSegmentEconomy economy = WheelSegmentEconomies.FirstOrDefault(e => e.SlotId == slotId);
            return economy;
        }

        private WheelSegmentEconomy[] CreateEconomies(WheelEconomyDataSlot[] slotsData)
        {
            List<WheelSegmentEconomy> economies = new List<WheelSegmentEconomy>();

            for (int i = 0; i < slotsData.Length; i++)
            {
                economies.Add(new WheelSegmentEconomy(slotsData[i]));
            }

            return economies.ToArray();
        }
    }
}
