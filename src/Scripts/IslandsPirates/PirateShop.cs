/*
 * Drives the pirate purchase panel for one island. Show activates and fades it in, lists each
 * pirate slot's rate and state, and listens for close presses and server responses; Hide reverses
 * that and fades out. A pirate button press asks IslandCashCollector to upgrade the island;
 * success hides the shop and failure allows another press. Items are refreshed again on server
 * responses while visible, after in-app purchases while active, and after a miners-speed powerup
 * purchase. Initialize is lazy and runs once, so properties and methods work before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Game.Events;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (GUIFader))]
public class PirateShop : MonoBehaviour
{
	private GUIFader _fader;
	private bool _isInit;
	/// <summary>
	/// Blocks further purchase requests from the moment a button is pressed until the purchase
	/// fails or the shop finishes fading out.
	/// </summary>
	private bool _didPressButton;
	private int _currentIslandLevel;

	public event Action OnShow;
	public event Action OnHide;
    public event Action ItemPurchased;

	public Vector3 LastButtonPressedPosition { get; private set; }
	public float HideFadeTime { get { return _fader.HideFadeTime; } }
	public float ShowFadeTime { get { return _fader.ShowFadeTime; } }
	/// <summary>
	/// When set, the available item shows a free label and hides the buy text instead of showing a
	/// real price.
	/// </summary>
	public bool ShowTutorialPrices { get; set; }

	public Transform Glow;
	public Transform PurchaseText;
	public Text PriceText;
	public Text DisabledPriceText;
	public GameObject BuyText;

	public List<PirateShopItem> Buttons = new List<PirateShopItem>();
	public List<PirateShopCloseButton> CloseButtons;

	public bool IsVisible
	{
		get
		{
			Initialize();
			return _fader.IsVisible;
		}
	}

	public bool IsFading
	{
		get
		{
			Initialize();
			return _fader.IsFading;
		}
	}

	private void Start()
	{
		Initialize();
	}

	private void OnSuccessfulIAPCallback(InAppPurchaseResponse r)
	{
		if (gameObject.activeSelf)
		{
			UpdateItems(_currentIslandLevel);
		}
	}

	private void OnPowerupPurchased(PowerupType powerup)
	{
		// Refreshes only after Show has set a level.
		if (powerup == PowerupType.MinersSpeed && _currentIslandLevel > 0)
		{
			UpdateItems(_currentIslandLevel);
		}
	}

	public IEnumerator Show(int islandLevel)
	{
		Initialize();
		_currentIslandLevel = islandLevel;
		// A newly activated object gets one frame before its items are laid out and faded in.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
		foreach (var closeButton in CloseButtons)
		{
			closeButton.gameObject.SetActive(true);
			// Removing before adding keeps repeated Show calls from stacking duplicate handlers;
			// the server-response hookup below does the same.
			closeButton.PressClose -= Hide;
			closeButton.PressClose += Hide;
		}
		UpdateItems(_currentIslandLevel);
		CkmClient.OnServerResponse -= OnServerResponse;
		CkmClient.OnServerResponse += OnServerResponse;
		yield return StartCoroutine(_fader.FadeIn(OnFadeIn));
	}

	private void OnServerResponse(BaseServerResponse response)
	{
		if (!IsVisible)
		{
			return;
		}
		UpdateItems(_currentIslandLevel);
	}

	private void OnFadeIn()
	{
		if (OnShow != null)
		{
			OnShow();
		}
	}

	public void Hide()
	{
		Initialize();
		foreach (var closeButton in CloseButtons)
		{
			closeButton.gameObject.SetActive(false);
		}
		CkmClient.OnServerResponse -= OnServerResponse;
		_fader.FadeOut(OnFadeOut);
	}

	private void OnFadeOut()
	{
		if (OnHide != null)
		{
			OnHide();
		}
		_didPressButton = false;
	}

	public void Initialize()
	{
		if (_isInit)
		{
			return;
		}
		_isInit = true;
		_fader = GetComponent<GUIFader>();
		foreach (var button in Buttons)
		{
			button.PressedPirateButton += OnPressedPirateButton;
		}
		IslandCashCollector.Instance.PurchasedPirateSuccess += OnPiratePurchaseSuccess;
		IslandCashCollector.Instance.PurchasedPirateFail += OnPiratePurchaseFail;
		GUIManager.Instance.OnSuccessfulIAP += OnSuccessfulIAPCallback;

		// The powerup handler is hooked only when the login variables enable powerups; OnDestroy
		// checks the same flag to unhook it.
		if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
		{
			IPowerupsEventBus eventBus = JellyServiceLocator.PowerupsEventBus;

			eventBus.PowerupSuccessfullyPurchased -= OnPowerupPurchased;
			eventBus.PowerupSuccessfullyPurchased += OnPowerupPurchased;
		}
	}

	private void OnDestroy()
	{
		if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
		{
			IPowerupsEventBus eventBus = JellyServiceLocator.PowerupsEventBus;

			eventBus.PowerupSuccessfullyPurchased -= OnPowerupPurchased;
		}
	}

	private void OnPiratePurchaseFail()
	{
		_didPressButton = false;
	}

    private void OnPressedPirateButton()
    {
        if (_didPressButton)
        {
            return;
        }
        _didPressButton = true;
        IslandCashCollector.Instance.TryUpgradeIsland(_currentIslandLevel);
    }

	/// <summary>
	/// Hides after announcing the purchase; the press guard clears when the fade-out completes.
	/// </summary>
	private void OnPiratePurchaseSuccess()
	{
        ItemPurchased.SafeInvoke();
		Hide();
    }

	public void UpdateItems(int islandLevel)
	{
		// This is the island's owned pirate count, which indexes the next purchasable button.
		int affordablePirateAmount = IslandCashCollector.Instance.GetPirateAmount(islandLevel);
		PriceText.gameObject.SetActive(false);
		PurchaseText.gameObject.SetActive(false);
		DisabledPriceText.gameObject.SetActive(false);
		Glow.gameObject.SetActive(false);
		// Buttons map to pirate counts. Owning 2 makes buttons 0 and 1 purchased, button 2
		// available with the price of pirate 3, and the rest unavailable. When every button is
		// owned, none is available and the price texts stay hidden.
		for (int i = 0; i<Buttons.Count; i++)
		{
			PirateShopItem button = Buttons[i];
			// Each button shows the daily rate the island would have at upgrade level i + 1.
			button.RateText.text = string.Format("${0:n0}", IslandCashCollector.Instance.GetIslandDailyGoldRate(islandLevel, i + 1).ToString("N0"));
			if (i == affordablePirateAmount) //The available item
			{
				PriceText.gameObject.SetActive(true);
				PurchaseText.gameObject.SetActive(true);
				Glow.gameObject.SetActive(true);
				// The glow and purchase text move onto the available button, then shift 1 unit
				// left and 60 units down respectively.
				PurchaseText.localPosition = Glow.localPosition = button.transform.localPosition;
				Glow.SetPositionX(Glow.localPosition.x - 1);
				PurchaseText.SetPositionY(PurchaseText.localPosition.y - 60);
				if (ShowTutorialPrices)
				{
					PriceText.text = PirateKingStrings.SimpleWords.Free;
					BuyText.gameObject.SetActive(false);
				}
				else
				{
					long nextPiratePrice = IslandCashCollector.Instance.GetNextPiratePrice(islandLevel, affordablePirateAmount + 1);
					string priceString = nextPiratePrice.ToString("N0");
					PriceText.text = priceString;
					DisabledPriceText.text = priceString;
					// Cash equal to the price counts as affordable; otherwise the greyed price
					// text replaces the buy and price texts.
					bool canAfford = CkmClient.LatestPlayerImage.Cash >= nextPiratePrice;
					BuyText.gameObject.SetActive(canAfford);
					PriceText.gameObject.SetActive(canAfford);
					DisabledPriceText.gameObject.SetActive(!canAfford);
				}
				button.ButtonState = PirateShopItem.ButtonStates.Available;
			}
			else if (i < affordablePirateAmount) //owned
			{
				button.ButtonState = PirateShopItem.ButtonStates.Purchased;
			}
			else if (i > affordablePirateAmount) //Not available
			{
				button.ButtonState = PirateShopItem.ButtonStates.Unavailable;
			}
		}
	}

	private CKMClient CkmClient
	{
		get { return JellyServiceLocator.CkmClient; }
	}
}
