/*
 * Plays the assigned dust particle system when PlayDustAnimation is called.
 */
using UnityEngine;

public class FlagAnimation : MonoBehaviour
{
	public ParticleSystem Dust;

	private void PlayDustAnimation()
	{
		Dust.Play();
	}
}
