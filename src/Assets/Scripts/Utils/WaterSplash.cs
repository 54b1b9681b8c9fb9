/*
 * Singleton splash: Play moves it to a world position, plays its particles and their children, and
 * plays the splash sound.
 */
using UnityEngine;

public class WaterSplash : JellySingleton<WaterSplash, WaterSplash>
{
    public void Play(Vector3 worldPos)
    {
        transform.position = worldPos;
        GetComponent<ParticleSystem>().Play(true);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WaterSplash);
    }

	public float GetSplashTime()
	{
		return GetComponent<ParticleSystem>().time;
	}

    public override void Init()
    {
    }
}
