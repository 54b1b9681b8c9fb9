using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

public class SendFourthShieldTabView : View
{
	public event Action ButtonClicked;
	public event Action BackgroundClicked;

	[SerializeField] private GameObject _backgroundClickHandler;
	[SerializeField] private UnityEngine.UI.Button _button;
	[SerializeField] private Image _timerFill;
	[SerializeField] private GameObject _fourthShield;

	public void SetBackgroundClickHandler(bool isActive)
	{
		_backgroundClickHandler.SetActive(isActive);
	}

	public void ResetFourthShield()
	{
		_fourthShield.SetActive(true);
		SetTimerPecentage(0f);
		SetButtonState(true);
	}

	public void SetTimerPecentage(float percentage)
	{
		_timerFill.fillAmount = 1f - percentage;
	}

	public void SetButtonState(bool isInteractable)
	{
		_button.interactable = isInteractable;
	}

	public void OnButtonClick()
	{
		ButtonClicked.SafeInvoke();
	}

	public void OnBackgroundClick()
	{
		BackgroundClicked.SafeInvoke();
	}
}
