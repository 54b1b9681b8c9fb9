/*
 * Binds the effects and music volume sliders and their mute buttons to AudioManager. The sliders
 * hold the volume: the buttons only change slider values, and the slider change handlers push the
 * volume to AudioManager and show or hide the muted markers. Each channel remembers its last
 * nonzero volume, which unmuting restores. Player prefs are saved when a slider is released or a
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;



public class MainMenuSoundController : MonoBehaviour
{
    [SerializeField]
    private GameObject _sfxMuted;

    [SerializeField]
    private GameObject _musicMuted;

    [SerializeField]
    private Button _effectsButton;

    [SerializeField]
    private Button _musicButton;

    [SerializeField]
    private UnityEngine.UI.Slider _effectsVolumeSlider;

    [SerializeField]
    private UnityEngine.UI.Slider _musicVolumeSlider;

    /// <summary>
    /// The last nonzero volume per channel, restored when the matching button unmutes.
    /// </summary>
    private float _effectVolumeBeforeMute;
    private float _musicVolumeBeforeMute;

    private void Start()
    {
        float musicVolume = JellySingletonHolder<AudioManager, AudioManager>.Instance.MusicVolume;
        float audioVolume = JellySingletonHolder<AudioManager, AudioManager>.Instance.AudioVolume;

        // When music starts at 0, unmuting restores the default volume rather than 0. The effects
        // line below works the same way.
        _musicVolumeBeforeMute = musicVolume > 0 ? musicVolume : JellySingletonHolder<AudioManager, AudioManager>.Instance.DefaultMusicVolume;
        _effectVolumeBeforeMute = audioVolume > 0 ? audioVolume : JellySingletonHolder<AudioManager, AudioManager>.Instance.DefaultAudioVolume;

        // If the slider's change event is wired to the handlers below, this assignment also sets
        // the muted markers and pushes the volume.
        _musicVolumeSlider.value = musicVolume;
        _effectsVolumeSlider.value = audioVolume;
    }

    public void OnEfectsVolumeSliderValueChanged(float value)
    {
        // The marker shows only at exactly 0; any positive value hides it.
        _sfxMuted.SetActive(value == 0);

        // Only nonzero values are remembered, so dragging from 0.6 down to 0 and then clicking the
        // button restores 0.6.
        if(value > 0)
        {
            _effectVolumeBeforeMute = value;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.SetAudioVolume(value);
    }

    public void OnMusicVolumeSliderValueChanged(float value)
    {
        _musicMuted.SetActive(value == 0);

        if(value > 0)
        {
            _musicVolumeBeforeMute = value;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.SetMusicVolume(value);
    }

    public void OnEffectsSliderReleased()
    {
        SaveManager.SavePlayerPrefs();
    }

    public void OnMusicSliderReleased()
    {
        SaveManager.SavePlayerPrefs();
    }

    public void OnEffectsButtonClicked()
    {
        // The muted state is read from the marker's activeSelf, not from AudioManager.
        if(_sfxMuted.activeSelf)
        {
            _effectsVolumeSlider.value = _effectVolumeBeforeMute;
        }
        else
        {
            MuteEffects();
        }

        // Prefs are saved after either branch.
        SaveManager.SavePlayerPrefs();
    }

    public void OnMusicButtonClicked()
    {
        if(_musicMuted.activeSelf)
        {
            _musicVolumeSlider.value = _musicVolumeBeforeMute;
        }
        else
        {
            MuteMusic();
        }

        SaveManager.SavePlayerPrefs();
    }

    private void MuteEffects()
    {
        // The current level is stored before the slider is set to 0, so the next unmute returns to
        // it.
        _effectVolumeBeforeMute = _effectsVolumeSlider.value;
        _effectsVolumeSlider.value = 0;
    }

    private void MuteMusic()
    {
        _musicVolumeBeforeMute = _musicVolumeSlider.value;
        _musicVolumeSlider.value = 0;
    }
}
