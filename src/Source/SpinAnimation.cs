/*
 * Drives a bottle prop on top of WheelAnimation: it plays particle bursts for cap-off, spill and
 * splat, then hides the bottle and clears the splash particles.
 */
using System.Collections;
using UnityEngine;

public class SpinAnimation : WheelAnimation
{
	public ParticleSystem SplashParticles;
	public ParticleSystem SpillParticles;
	public ParticleSystem SplatEffectParticles;
	public GameObject Bottle;

	protected override void Start()
	{
		// Bottle is shown before the base setup runs.
		Bottle.SetActive(true);

		base.Start();
	}

	public void OnCapOff()
	{
		SplashParticles.Play(true);
	}

	public void PlaySpillAnimation()
	{
		SpillParticles.Play(true);
	}

	public IEnumerator HideBottle()
	{
		SplatEffectParticles.Play(true);
		yield return new WaitForSeconds(0.2f);
		Bottle.SetActive(false);

		yield return new WaitForSeconds(0.25f);
		// Setting zero particles from the shared buffer clears any splash still visible.
		SplashParticles.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles, 0);
	}

	private void ShowBottle()
	{
		Bottle.SetActive(true);
	}

	private void TransitionToWheel()
	{
		StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
	}
}
