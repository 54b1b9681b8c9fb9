/*
 * One pirate slot button in the shop. Its ButtonState setter applies the matching look and input,
 * so the icon tint, rate and time texts, check mark and collider all follow the chosen state. A
 * press raises PressedPirateButton for the shop to handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PirateShopItem : MonoBehaviour
{
	private bool _isInit;
	private ButtonStates _buttonState;

	public event Action PressedPirateButton;

	public exSpriteFont RateText;
	public GameObject TimeText;
	public GameObject VMark;

	public Color DisabledColor;
	public List<tk2dSprite> PirateSprites = new List<tk2dSprite>();

	public enum ButtonStates
	{
		Available,
		Unavailable,
		Purchased
	}

	/// <summary>
	/// Available shows white icons and the rate, with the collider on. Unavailable shows
	/// DisabledColor icons and the rate, with the collider off. Purchased shows white icons and the
	/// V mark, hides the rate, and turns the collider off.
	/// </summary>
	public ButtonStates ButtonState
	{
		get { return _buttonState; }
		set
		{
			_buttonState = value;
			switch (value)
			{
				case ButtonStates.Available:
					SetItemVisuals(Color.white, true, false);
					GetComponent<Collider>().enabled = true;
					break;
				case ButtonStates.Unavailable:
					SetItemVisuals(DisabledColor, true, false);
					GetComponent<Collider>().enabled = false;
					break;
				case ButtonStates.Purchased:
					SetItemVisuals(Color.white, false, true);
					GetComponent<Collider>().enabled = false;
					break;
				default:
					break;
			}
		}
	}

	private void SetItemVisuals(Color color, bool showRate, bool showVmark)
	{
		SetIconColor(color);
		RateText.gameObject.SetActive(showRate);
		TimeText.gameObject.SetActive(showRate);
		VMark.SetActive(showVmark);
	}

	private void Initialize()
	{
		if (_isInit)
		{
			return;
		}
		_isInit = true;
	}

	private void Start()
	{
		Initialize();
	}

	private void SetIconColor(Color color)
	{
		foreach (var pirateSprite in PirateSprites)
		{
			pirateSprite.color = color;
		}
	}

	private void OnPressed()
	{
		// Raised only when a handler is subscribed.
		if (PressedPirateButton != null)
		{
			PressedPirateButton();
		}
	}
}
