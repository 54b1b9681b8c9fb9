/*
 * Touchable that raises PressClose on release; touching alone does nothing.
 */
using System;
using UnityEngine;

public class PirateShopCloseButton : MonoBehaviour, ITouchable
{
	public event Action PressClose;

	public void OnTouch()
	{

	}

	public void OnRelease()
	{
		if (PressClose != null)
		{
			PressClose();
		}
	}
}
