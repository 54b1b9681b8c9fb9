/*
 * Singleton that runs the slot machine's main action button through three states: spin when coins
 * remain, buy tokens when none remain and no rewarded video can be offered, or a separate
 * free-spin rewarded-video button. ShowAndUpdateButton picks the state, SetState applies the
 * visuals and visibility, and OnButtonClick routes a tap by the stored state. Labels are rebuilt
 * by reapplying the current state whenever localization changes.
 */
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineButton : JellySingleton<SlotMachineButton, SlotMachineButton>
{
    public enum ButtonState { Spin, Buy, RVFreeSpin }

    ButtonState _state;

    public DynamicButton _button;
    public Button _freeSpinRvButton;
    public ShakingObject ShakingContainer;

    public Vector2 SpinTextSize = new Vector2(1.3f, 1.3f);
    public Vector2 BuyTextSize = new Vector2(0.85f, 0.85f);

    /// <summary>
    /// Re-enables the component and records the state so clicks and localization refreshes use it;
    /// Spin and Buy show the main button, and RVFreeSpin shows only the video button.
    /// </summary>
    void SetState(ButtonState buttonState)
    {
        enabled = true;
        _state = buttonState;
        switch (buttonState)
        {
            case ButtonState.Spin:
                SwitchBitweenButtons(false);
                _button.ChangeVisual(PirateKingStrings.SimpleWords.SpinUpperCase, DynamicButton.ButtonColor.RedShadowless, false, SpinTextSize);
                break;
            case ButtonState.Buy:
                SwitchBitweenButtons(false);
                string buyString = string.Format(PirateKingStrings.SlotMachine.BuyCoinsFormat, LoginResponseContainer.LoginResponse.Variables.premium_slot_tokens_amount);
                _button.ChangeVisual(buyString, DynamicButton.ButtonColor.GreenShadowless, false, BuyTextSize);
                break;
            // The video button is re-enabled here because OnFreeSpinClicked disables it to block
            // repeat taps; the availability analytics call runs each time this state is applied,
            // including on a localization refresh.
            case ButtonState.RVFreeSpin:
                _freeSpinRvButton.enabled = true;
                SwitchBitweenButtons(true);
                AnalyticsManager.DailyBonusVideoIsAvailable();
                break;
        }
    }

    private void SwitchBitweenButtons(bool isFreeSpinRvButton)
    {
        _freeSpinRvButton.gameObject.SetActive(isFreeSpinRvButton);
        _button.gameObject.SetActive(!isFreeSpinRvButton);
    }

    public void OnButtonClick()
    {
        switch (_state)
        {
            case ButtonState.Spin:
                OnSpinClicked();
                break;
            case ButtonState.Buy:
                OnBuyClicked();
                break;
            case ButtonState.RVFreeSpin:
                OnFreeSpinClicked();
                break;
        }
    }

    void OnSpinClicked()
    {
        SlotMachine.Instance.HandleGlow.SetHandleGlowVisibility(false);
        SlotMachine.Instance.TapSpin(true, ButtonState.Spin);
    }
    void OnBuyClicked()
    {
        GUIManager.Instance.OnClickedPurchaseTokensButton();
    }

    void OnFreeSpinClicked()
    {
        _freeSpinRvButton.enabled = false;
        var playRVSignal = MideRel.JellyServiceLocator.GetSignal<PlayIncentiveVideoSignal>();
        playRVSignal.Placement = RewardedVideoPlacementType.DailyBonusRV;
        playRVSignal.Trigger = IncentiveTrigger.SlotMachine;
        playRVSignal.Dispatch();
    }

    /// <summary>
    /// Example: coinCount 3 gives Spin; coinCount 0 with a video available and the daily cap not
    /// reached gives RVFreeSpin; coinCount 0 with no video or the cap reached gives Buy.
    /// </summary>
    public void ShowAndUpdateButton(int coinCount)
    {
        if (!_button.gameObject.activeSelf)
        {
            _button.gameObject.SetActive(true);
        }

        ButtonState newState;
        if (coinCount > 0)
        {
            newState = ButtonState.Spin;
        }
        else
        {
            var isVideoAvailable = JellyServiceLocator.IncentiveManager.IsVideosAvailable;
            var maxCapReached = JellyServiceLocator.IncentiveManager.ReachedDailyBonusRVMaxCap;
            newState = !isVideoAvailable || maxCapReached ? ButtonState.Buy : ButtonState.RVFreeSpin;
        }

        SetState(newState);
    }

    public void Shake()
    {
        ShakingContainer.Shake();
    }

    /// <summary>
    /// The localization event is reached through the type, so OnDestroy must remove the handler to
    /// stop it calling into a destroyed button.
    /// </summary>
    public override void Init()
    {
        _button.Initialize();
        LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
    }

    private void LocalizationManagerOnLocalizeEvent()
    {
        SetState(_state);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
    }
}
