using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelAnimationManager : JellySingleton<IWheelAnimationManager, WheelAnimationManager>, IWheelAnimationManager
{
	[SerializeField]
	private SpinAnimation _spins;
	[SerializeField]
	private ShieldAnimation _shield;
	[SerializeField]
	private StealAnimation _steal;

	private readonly HashSet<WheelAnimationType> _running = new HashSet<WheelAnimationType>();

	public ShieldAnimation Shield
	{
		get { return _shield; }
	}

	public override void Init()
	{
	}

	public bool IsPlaying()
	{
		return IsPlaying(WheelAnimationType.Spins) || IsPlaying(WheelAnimationType.Shield) || IsPlaying(WheelAnimationType.Steal);
	}

	public bool IsPlaying(WheelAnimationType animationType)
	{
		WheelAnimation animation = GetAnimation(animationType);
		return _running.Contains(animationType) || (animation != null && animation.IsPlaying());
	}

	public void ShowWheelAnimation(WheelAnimationType animationType)
	{
		WheelAnimation animation = GetAnimation(animationType);
		if (animation != null)
		{
			StartCoroutine(Play(animationType, animation));
		}
	}

	private IEnumerator Play(WheelAnimationType animationType, WheelAnimation animation)
	{
		_running.Add(animationType);
		yield return StartCoroutine(animation.Play());
		_running.Remove(animationType);
	}

	private WheelAnimation GetAnimation(WheelAnimationType animationType)
	{
		switch (animationType)
		{
			case WheelAnimationType.Spins:
				return _spins;
			case WheelAnimationType.Shield:
				return _shield;
			default:
				return _steal;
		}
	}
}
