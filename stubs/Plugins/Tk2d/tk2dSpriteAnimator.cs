// Stand-in for 2D Toolkit: tk2dSpriteAnimator, playing one of its clips on the sprite beside it; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dBaseSprite Sprite => GetComponent<tk2dBaseSprite>();

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	public tk2dSpriteAnimationClip GetClipById(int id)
	{
		return id >= 0 && id < clips.Length ? clips[id] : null;
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		CurrentClip = clip;
	}

	public void Stop()
	{
		CurrentClip = null;
	}
}
