using UnityEngine;

[RequireComponent(typeof(Animation))]
public class SlotMachineAnimations : MonoBehaviour
{
	public ParticleSystem CoinParticles;
	public ParticleSystem CoinFlowParticles;

	/// <summary>The win: the machine's animation and its coins, which flow to the top bar's cash as it counts up to the prize.</summary>
	public void PlayWinAnimation()
	{
		GetComponent<Animation>().Play();
		CoinParticles.Play();
		CoinFlowParticles.Play();
		GUIManager.Instance.UpdateCash(MideRel.JellyServiceLocator.CkmClient.LatestPlayerImage.Cash, isAnimated: true);
	}
}
