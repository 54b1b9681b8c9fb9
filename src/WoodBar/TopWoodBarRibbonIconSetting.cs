/*
 * Pairs a ribbon state with the sprite shown for it, and can be edited in the Unity inspector.
 */
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    [System.Serializable]
    public class TopWoodBarRibbonIconSetting
    {
        public TopWoodBarRibbonState RibbonState;
        public Sprite Icon;
    }
}
