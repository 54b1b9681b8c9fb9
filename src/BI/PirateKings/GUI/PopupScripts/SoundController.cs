/*
 * Shows a muted indicator for music and for effects whenever its slider reports zero, listening to
 * slider changes and applying the current audio volumes once at Start.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    [SerializeField]
    private GameObject _sFXMuted;

    [SerializeField]
    private GameObject _musicMuted;

    [SerializeField]
    private Slider _effectsVolumeSlider;

    [SerializeField]
    private Slider _musicVolumeSlider;

    private void Start()
    {
        _effectsVolumeSlider.OnSliderPercentChange += OnSFXChange;
        _musicVolumeSlider.OnSliderPercentChange += OnMusicChange;
        
        OnMusicChange(AudioManager.Instance.MusicVolume);
        OnSFXChange(AudioManager.Instance.AudioVolume);
    }

    private void OnMusicChange(float f)
    {
        // Exact float comparison, so only exactly 0 shows the icon; 0.001 leaves it hidden.
        _musicMuted.SetActive(f == 0);
    }
    
    private void OnSFXChange(float f)
    {
        _sFXMuted.SetActive(f == 0);
    }
}
