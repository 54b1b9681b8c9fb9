using UnityEngine;

[RequireComponent(typeof(Animation))]
public class SlotMachineAnimations : MonoBehaviour
{
	public ParticleSystem CoinParticles;
	public ParticleSystem CoinFlowParticles;

	public void PlayWinAnimation()
	{
		GetComponent<Animation>().Play();
		CoinParticles.Play();
		CoinFlowParticles.Play();
	}
}
