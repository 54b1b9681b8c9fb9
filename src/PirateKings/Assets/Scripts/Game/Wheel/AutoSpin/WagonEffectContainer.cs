/*
 * Adds a sparks particle system to a renderer fade: sparks start on fade-in and stop on fade-out,
 * each after the base class handling.
 */
using PirateKings.Utils;
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class WagonEffectContainer : SimpleRendererFader
    {
        [SerializeField] private ParticleSystem _sparksParticleSystem;

        protected override void OnFadeIn()
        {
            base.OnFadeIn();
            _sparksParticleSystem.Play();
        }

        protected override void OnFadeOut()
        {
            base.OnFadeOut();
            _sparksParticleSystem.Stop();
        }
    }
}
