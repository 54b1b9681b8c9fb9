/*
 * Groups Animation and ParticleSystem components that play and stop together. It exposes Length,
 * the longest clip or particle duration plus LengthAddition, which callers use as a wait time.
 * Start initializes and then deactivates the object, so it stays hidden until Play activates it.
 * The _initialized flag makes Initialize compute Length only once, and Length stays 0 until then.
 */
using UnityEngine;

public class PremiumStoreAnimation : MonoBehaviour
{
    public Animation[] Animations;
    public ParticleSystem[] Particles;
    public float LengthAddition;
    protected bool _initialized;

    public float Length { get; private set; }

    protected virtual void Start()
    {
        Initialize();
        gameObject.SetActive(false);
    }

    protected virtual void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        // Example: clips of 1.2 and 0.8, a particle duration of 1.5 and an addition of 0.5 give a
        // Length of 2.0.
        Length = 0f;

        foreach (var anim in Animations)
        {
            if (anim.clip.length > Length)
            {
                Length = anim.clip.length;
            }
        }

        foreach (var particle in Particles)
        {
            if (particle.duration > Length)
            {
                Length = particle.duration;
            }
        }

        Length += LengthAddition;
        _initialized = true;
    }

    public virtual void Play()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

        foreach (var anim in Animations)
        {
            // Stopping first makes each clip restart from its beginning instead of continuing.
            anim.Stop();
            anim.Play();
        }

        foreach (var particle in Particles)
        {
            // Passing true restarts child particle systems as well.
            particle.Stop(true);
            particle.Play(true);
        }
    }

    public virtual void Stop()
    {
        // An inactive object has nothing running, so Stop returns without touching components.
        if (gameObject.activeSelf == false)
        {
            return;
        }

        foreach (var anim in Animations)
        {
            anim.Stop();
        }

        foreach (var particle in Particles)
        {
            particle.Stop(true);
        }
    }
}
