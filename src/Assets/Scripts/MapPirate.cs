using UnityEngine;

public class MapPirate : MonoBehaviour
{
    public enum PirateTypes
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth
    }

    public enum PirateState
    {
        Standby,
        Working,
        Sleeping
    }

    public ParticleSystem CashTextParticles;
    public ParticleSystem SleepTextParticles;

    private PirateState _currentState;

    public PirateTypes PirateType { get; set; }

    public PirateState CurrentState
    {
        get { return _currentState; }
        set
        {
            _currentState = value;
            SetParticlesPlaying(CashTextParticles, value == PirateState.Working);
            SetParticlesPlaying(SleepTextParticles, value == PirateState.Sleeping);
        }
    }

    private static void SetParticlesPlaying(ParticleSystem particles, bool isPlaying)
    {
        if (isPlaying)
        {
            particles.Play();
        }
        else
        {
            particles.Stop();
        }
    }
}
