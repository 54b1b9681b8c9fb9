using UnityEngine;

namespace PirateKingsConfigurationEditor
{
    public class PirateKingsClientInputManagerConfiguration : ScriptableObject
    {
        public int TouchLayers = -1;
        public float SwipeMaxTime = 0.5f;
        public float MinSwipeMagnitude = 100f;
        public float SwipeMinDotProduct = 0.8f;
    }
}
