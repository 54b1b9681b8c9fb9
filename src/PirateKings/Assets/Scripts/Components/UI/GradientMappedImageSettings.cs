/*
 * A ScriptableObject asset holding a lightest color, a darkest color and a brightness kept in the
 * 0 to 1 range by the inspector slider. Unity calls OnValidate when a value is edited in the
 * inspector, which raises SettingsChanged so every subscribed listener can copy the new values.
 * Equality and hashing combine the base object's result with the three values.
 */
using MideRel.Extensions;
using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Components.UI
{
    public class GradientMappedImageSettings : ScriptableObject
    {
        public Color LightestColor;
        public Color DarkestColor;

        [Range(0, 1)]
        public float Brightness = 0.2f;

        /// <summary>
        /// GradientMappedImage subscribes to this while enabled and re-reads all three values each
        /// time it fires.
        /// </summary>
        public event Action SettingsChanged;

        public void NotifySettingsChanged()
        {
            SettingsChanged.SafeInvoke();
        }

        protected bool Equals(GradientMappedImageSettings other)
        {
            return base.Equals(other)
                && LightestColor.Equals(other.LightestColor)
                && DarkestColor.Equals(other.DarkestColor)
                && Brightness.Equals(other.Brightness);
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Each step multiplies the running hash by 397 before XORing in the next value, so the
            // order of the fields affects the result.
            hashCode = (hashCode * 397) ^ LightestColor.GetHashCode();
            hashCode = (hashCode * 397) ^ DarkestColor.GetHashCode();
            hashCode = (hashCode * 397) ^ Brightness.GetHashCode();
            return hashCode;
        }

        public void OnValidate()
        {
            NotifySettingsChanged();
        }
    }
}
