using System;
using MideRel.Extensions;
using UnityEngine;

public class Lock : MonoBehaviour, ITouchable
{
	public int HitsToBreak = 3;
	public ParticleSystem LockParts;
	public Renderer LockCracksRenderer;
	public exSpriteFont DaysLeftText;

	private int _hits;

	public event Action OnBrokeLock;

	public int DaysLeft { get; private set; }

	public void SetTreasureChestDaysLeft(int freeSlotSpinCount)
	{
		DaysLeft = Math.Max(0, LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount - freeSlotSpinCount);
		DaysLeftText.text = DaysLeft.ToString();
		DaysLeftText.Commit();
	}

	public void Reset()
	{
		_hits = 0;
		LockCracksRenderer.enabled = false;
		GetComponent<Renderer>().enabled = true;
		GetComponent<Collider>().enabled = true;
	}

	public void OnTouch()
	{
		if (TreasureChest.Instance.CurrentState != TreasureChest.ChestState.BreakingLock)
		{
			return;
		}

		_hits++;
		LockCracksRenderer.enabled = true;
		if (_hits == HitsToBreak)
		{
			OnBrokeLock.SafeInvoke();
		}
	}

	public void OnRelease()
	{
	}
}
