/*
 * Serializable display settings for a tier: id, darkest background color, cup flag.
 */
using System;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    [Serializable]
    public class TierViewData
    {
        public int TierId;
        public Color TierBackgroundDarkestColor;
        public bool ShowCup;
    }
}
