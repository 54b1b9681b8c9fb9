using UnityEngine;

public class NextIslandMap : MonoBehaviour
{
	private const string UNFOLD_ANIMATION_NAME = "Unfold";
	private const string LOWER_ANIMATION_NAME = "Lower";

	public float FoldingTime = 1f;
	public float ShipAnimationDelay = 1f;
	public Animation Ship;
	public Animation MapAnimation;
	public exSpriteFont LoadingText;

	public void Unfold()
	{
		MapAnimation.Play(UNFOLD_ANIMATION_NAME);
		Invoke("SailShip", ShipAnimationDelay);
	}

	public void Lower()
	{
		MapAnimation.Play(LOWER_ANIMATION_NAME);
	}

	public void SetLoadingText(float progress)
	{
		LoadingText.text = string.Format("{0:0}%", progress * 100f);
		LoadingText.Commit();
	}

	private void SailShip()
	{
		Ship.Play();
	}
}
