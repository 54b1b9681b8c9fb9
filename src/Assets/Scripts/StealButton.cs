using System;
using MideRel.Extensions;
using UnityEngine;

public class StealButton : GUIFader, ITouchable
{
	public event Action<byte> OnButtonPressed;

	public byte IslandIndex;
	public ParticleSystem PressedEffect;

	public void OnTouch()
	{
		OnButtonPressed.SafeInvoke(IslandIndex);
	}

	public void OnRelease()
	{
	}

	public void PlayEffect()
	{
		PressedEffect.Play();
	}
}
