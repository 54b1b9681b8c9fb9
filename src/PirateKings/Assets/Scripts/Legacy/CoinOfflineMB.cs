/*
 * Plays confetti particle effects through a singleton. PlayEffect starts the falling confetti,
 * optionally looped, and plays the confetti sound 1.5 seconds later. Stop ends looping and stops
 * only the falling system.
 */
using System.Collections;
using UnityEngine;

public class ConfettiEffect : JellySingleton<ConfettiEffect, ConfettiEffect>
{
    public ParticleSystem FallingConfetti;
    public ParticleSystem DiagonalConfetti;

    public override void Init()
    {

    }

    public void PlayEffect(bool isLooped = false)
    {
        StartCoroutine(PlayFallingEffect(isLooped));
    }

    /// <summary>
    /// Only returns an iterator, so nothing happens unless the caller runs it with StartCoroutine.
    /// </summary>
    public IEnumerator PlayDiagonalEffect(float delay)
    {
        yield return new WaitForSeconds(delay);

        DiagonalConfetti.Play(true);
    }

    IEnumerator PlayFallingEffect(bool isLooped)
    {
        FallingConfetti.loop = isLooped;
        FallingConfetti.Play(true);

        yield return new WaitForSeconds(1.5f);

        JellySingletonHolder<AudioManager, AudioManager>.Instance
            .PlayFX(AudioManager.SoundFXType.Confetti);

    }

    public void Stop()
    {
        FallingConfetti.loop = false;
        FallingConfetti.Stop(true);
    }
}
