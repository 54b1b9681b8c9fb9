using System.Collections;
using UnityEngine;

public class TutorialAssets : JellySingleton<TutorialAssets, TutorialAssets>
{
	public enum HandAnimations
	{
		PressButtonAnimation,
		ClickToOpenMap,
		ClickToOpenPirateShop,
		ClickToBuyPirate,
		ClickToClaim
	}

	private const string FADE_HAND_ANIMATION = "FadeHand";

	[SerializeField]
	private GameObject _hand;

	private Animation _handAnimation;

	public override void Init()
	{
		_handAnimation = _hand.GetComponent<Animation>();
		_hand.SetActive(false);
	}

	public void PlayHandAnimation(HandAnimations handAnimation)
	{
		StopAllCoroutines();
		_hand.SetActive(true);
		_handAnimation.Play(handAnimation.ToString());
	}

	public void PlayHandClickAnimationAtPosition(HandAnimations handAnimation, Vector3 position, bool restart)
	{
		_hand.transform.position = position;
		if (restart || !_hand.activeSelf || !_handAnimation.IsPlaying(handAnimation.ToString()))
		{
			PlayHandAnimation(handAnimation);
		}
	}

	public void FadeHand()
	{
		if (_hand.activeSelf)
		{
			StartCoroutine(FadeOut());
		}
	}

	private IEnumerator FadeOut()
	{
		_handAnimation.Play(FADE_HAND_ANIMATION);
		yield return new WaitForSeconds(_handAnimation[FADE_HAND_ANIMATION].length);
		StopButtonClickAnimationNoFadeInFadeOut();
	}

	public void StopButtonClickAnimationNoFadeInFadeOut()
	{
		StopAllCoroutines();
		_handAnimation.Stop();
		_hand.SetActive(false);
	}
}
