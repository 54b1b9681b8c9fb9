/*
 * Plays a looping fireworks clip whose volume a ValueToTween component fades. Init assigns the
 * clip, sets looping and routes tween values into the AudioSource volume. Play starts from silence
 * if needed and fades to full or lowered volume. LowerVolume fades down, and Stop fades to zero
 * and then stops the source through the tween's completion callback. Init does nothing until
 * GameManager is initialized, and every other member uses the AudioSource that Init sets.
 */
using MideRel.Extensions;

using UnityEngine;

using PirateKings.Framework.DataTypes;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ValueToTween))]
public class FireworksAudioManager : JellySingleton<FireworksAudioManager, FireworksAudioManager>
{
    public AudioClip AudioClip;
    /// <summary>
    /// Fraction of AudioManager's volume used when not at max; for example, 0.8 * 0.2 gives 0.16.
    /// </summary>
    public float LoweredVolume = 0.2f;
    public float FadeTime = 1f;

    private AudioSource _audioSource;
    private ValueToTween _valueToTween;
    /// <summary>
    /// Remembers which target volume is in effect so UpdateVolume can recompute it.
    /// </summary>
    private bool _maxVolume;

    public bool IsPlaying { get { return _audioSource.isPlaying; } }

    public override void Init()
    {
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        _audioSource = GetComponent<AudioSource>();
        _audioSource.clip = AudioClip;
        _audioSource.loop = true;

        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += OnValueChanged;
    }

    private void OnValueChanged(float currentValue)
    {
        // Tween values are applied only while the source's object is active.
        if (_audioSource && _audioSource.gameObject && _audioSource.gameObject.activeSelf)
        {
            _audioSource.volume = currentValue;
        }
    }

    public void Play(bool maxVolume)
    {
        _maxVolume = maxVolume;

        if (!_audioSource.isPlaying)
        {
            // A fresh start begins silent so the tween fades in; if already playing, the fade
            // starts from the current volume.
            _audioSource.volume = 0f;
            _audioSource.Play();
        }

        // Clearing the completion callback means a fade-out begun by Stop no longer ends by
        // stopping the source once Play retargets the tween.
        _valueToTween.OnTweenComplete = null;
        _valueToTween.Play(_audioSource.volume, _maxVolume ? AudioManager.Instance.AudioVolume : AudioManager.Instance.AudioVolume * LoweredVolume, FadeTime);
    }

    public void Stop()
    {
        _valueToTween.OnTweenComplete = OnFadedOut;
        _valueToTween.Play(_audioSource.volume, 0f, FadeTime);
    }

    public void LowerVolume()
    {
        _maxVolume = false;
        _valueToTween.OnTweenComplete = null;
        _valueToTween.Play(_audioSource.volume, AudioManager.Instance.AudioVolume * LoweredVolume, FadeTime);
    }

    public void UpdateVolume()
    {
        if (!_audioSource || !_audioSource.gameObject || !_audioSource.gameObject.activeSelf)
        {
            return;
        }

        // Sets the volume at once, without a fade, to the current target for AudioManager's
        // present volume.
        _audioSource.volume = _maxVolume ? AudioManager.Instance.AudioVolume : AudioManager.Instance.AudioVolume * LoweredVolume;
    }

    private void OnFadedOut()
    {
        _audioSource.Stop();
    }
}
