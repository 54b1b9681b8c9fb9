using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

public class FreeChestPopupView : BasePopupView
{
	public event Action ClaimButtonClicked;

	[SerializeField] private GameObject _uiElements;
	[SerializeField] private GameObject _youWonText;
	[SerializeField] private TextMeshProUGUI _winAmountText;
	[SerializeField] private GameObject _coinIcon;

	public void SetWinAmount(long? amount, bool isCoinChest)
	{
		_winAmountText.text = (amount ?? 0).ToString("N0");
		_coinIcon.SetActive(isCoinChest);
	}

	public void EnableUiElements()
	{
		_uiElements.SetActive(true);
	}

	public void ShowYouWonText()
	{
		_youWonText.SetActive(true);
	}

	public void Hide()
	{
		_uiElements.SetActive(false);
		_youWonText.SetActive(false);
	}

	public void OnClaimButtonClick()
	{
		ClaimButtonClicked.SafeInvoke();
	}
}
