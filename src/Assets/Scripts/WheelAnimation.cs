using System.Collections;
using UnityEngine;

public abstract class WheelAnimation : MonoBehaviour
{
	private Animation _animation;

	protected virtual void Start()
	{
		ResetAnimation();
	}

	private Animation Animation
	{
		get { return _animation != null ? _animation : (_animation = GetComponent<Animation>()); }
	}

	public virtual IEnumerator Play()
	{
		gameObject.SetActive(true);
		if (Animation != null)
		{
			Animation.Play();
		}

		yield return new WaitForSeconds(GetAnimationLength());
		ResetAnimation();
	}

	public virtual bool IsPlaying()
	{
		return gameObject.activeSelf && Animation != null && Animation.isPlaying;
	}

	public virtual void ResetAnimation()
	{
		if (Animation != null)
		{
			Animation.Stop();
		}
		gameObject.SetActive(false);
	}

	public virtual float GetAnimationLength()
	{
		return Animation != null && Animation.clip != null ? Animation.clip.length : 0f;
	}
}
