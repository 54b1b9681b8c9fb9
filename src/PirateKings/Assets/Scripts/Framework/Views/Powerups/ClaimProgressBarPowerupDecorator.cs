/*
 * Adds miners-speed powerup behaviour to a claim progress bar view. It shows or hides a purchase
 * button, switches between the powered and plain progress bars, and plays the purchase effect.
 * SetTargetView stores the view and synchronizer, subscribes to tutorial, view and powerup events,
 * then draws the starting state. Dispose removes those same handlers from the stored view, so it
 * expects SetTargetView to have run. Powerup events are filtered to MinersSpeed, and tutorial
 * states decide whether the purchase button can be pressed.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using PirateKings.GUI.Popups;
using System;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups
{
  public class ClaimProgressBarPowerupDecorator : IDisposable
  {
    private ClaimProgressBarView _view;
    private ClaimDataSynchronizer _claimDataSynchronizer;

    [Inject]
    public IPowerupsEventBus PowerupsEvents { get; set; }

    [Inject]
    public IPopupManager PopupManager { get; set; }

    [Inject]
    public IPowerupManager PowerupsManager { get; set; }

    private ClaimProgressBarView View { get; set; }

    public void Dispose()
    {
      this.UnsubscribeFromGameplaEvents();
      this.UnsubscribeFromViewEvents(this.View);
      this.UnsubscribeFromPowerupEvents();
    }

    public void SetTargetView(ClaimProgressBarView view, ClaimDataSynchronizer claimDataSynchronizer)
    {
      this.View = view;
      this._claimDataSynchronizer = claimDataSynchronizer;
      this.SubscribeToGameplayEvents();
      this.SubscribeToViewEvents(this.View);
      this.SubscribeToPowerupEvents();
      this.SetInitialViewState();
    }

    private void SubscribeToViewEvents(ClaimProgressBarView view)
    {
      // Removing the handler before adding it keeps a single subscription if SetTargetView runs
      // again with the same view; every Subscribe method here uses the same pattern.
      view.PurchasePowerupButtonClicked -= new System.Action(this.OnPurchaseFasterMinersPowerupClicked);
      view.PurchasePowerupButtonClicked += new System.Action(this.OnPurchaseFasterMinersPowerupClicked);
    }

    private void UnsubscribeFromViewEvents(ClaimProgressBarView view) => view.PurchasePowerupButtonClicked -= new System.Action(this.OnPurchaseFasterMinersPowerupClicked);

    private void SubscribeToPowerupEvents()
    {
      this.PowerupsEvents.PowerupSuccessfullyPurchased -= new Action<PowerupType>(this.OnPowerupSuccessfullyPurchased);
      this.PowerupsEvents.PowerupSuccessfullyPurchased += new Action<PowerupType>(this.OnPowerupSuccessfullyPurchased);
      this.PowerupsEvents.BeforePowerupAnimationBegins -= new Action<PowerupType>(this.OnBeforePowerupAnimationBegins);
      this.PowerupsEvents.BeforePowerupAnimationBegins += new Action<PowerupType>(this.OnBeforePowerupAnimationBegins);
    }

    private void UnsubscribeFromPowerupEvents()
    {
      this.PowerupsEvents.PowerupSuccessfullyPurchased -= new Action<PowerupType>(this.OnPowerupSuccessfullyPurchased);
      this.PowerupsEvents.BeforePowerupAnimationBegins -= new Action<PowerupType>(this.OnBeforePowerupAnimationBegins);
    }

    private void SubscribeToGameplayEvents()
    {
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered += new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);
    }

    private void UnsubscribeFromGameplaEvents() => JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);

    private void SetInitialViewState()
    {
      // There are three cases. With no MinersSpeed powerup, the button is off and the plain bar
      // shows. With an active powerup, the button is off and the powered bar shows. With an
      // inactive powerup, the button shows with the multiplier text over the plain bar.
      MinersSpeedPowerup powerUp = this.PowerupsManager.GetPowerUp(PowerupType.MinersSpeed) as MinersSpeedPowerup;
      if (powerUp == null)
      {
        this.View.TurnOffPurchaseButton();
        this.View.TurnNonPoweredUpProgressBarOn();
      }
      else if (powerUp.IsActive)
      {
        this.View.TurnOffPurchaseButton();
        this.View.TurnPoweredUpProgressBarOn();
      }
      else
      {
        this.View.SetMultiplierText(powerUp.Multiplier);
        this.View.TurnOnPurchasePowerupButton();
        this.View.TurnNonPoweredUpProgressBarOn();
      }
    }

    private void OnPowerupSuccessfullyPurchased(PowerupType powerup)
    {
      // Only MinersSpeed purchases affect this bar; other powerup types return at once.
      if (powerup != PowerupType.MinersSpeed)
        return;
      this.View.PlayPickAxeExplosionEffect();
      this.View.TurnPoweredUpProgressBarOn();
      this._claimDataSynchronizer.UpdateClaimBarData();
      this.HidePurchaseButton();
    }

    /// <summary>
    /// The callback runs when the hide animation finishes. It switches the button off and makes the
    /// claim button usable again after OnBeforePowerupAnimationBegins disabled it.
    /// </summary>
    private void HidePurchaseButton() => this.View.HidePurchaseButtonWithAnimation(() =>
    {
      this.View.TurnOffPurchaseButton();
      this.View.SetClaimButtonInterractable(true);
    });

    private void OnPurchaseFasterMinersPowerupClicked()
    {
      // Popup data is built only when the powerup has a matching premium shop item; otherwise a
      // purchase-failure text message is shown.
      if (this.IsFasterMinersPackageExists())
      {
        EmptyPopupData emptyPopupData = new EmptyPopupData();
        emptyPopupData.IsFxPopup = true;
        emptyPopupData.RequestedBackground = PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack;
      }
      else
        this.PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 3f);
    }

    private bool IsFasterMinersPackageExists()
    {
      MinersSpeedPowerup powerUp = this.PowerupsManager.GetPowerUp(PowerupType.MinersSpeed) as MinersSpeedPowerup;
      // Returns false when the powerup is missing, so the shop lookup never runs on null.
      // Otherwise returns true only if the shop's premium items contain its PremiumItemID.
      return powerUp != null && JellySingletonHolder<ShopManager, ShopManager>.Instance.PremiumItems.ContainsKey(powerUp.PremiumItemID);
    }

    private void OnBeforePowerupAnimationBegins(PowerupType powerup)
    {
      if (powerup != PowerupType.MinersSpeed)
        return;
      // Both buttons are locked before the powerup animation plays, and the purchase button is
      // switched to its empty look. HidePurchaseButton later releases the claim button.
      this.View.SetPurchasePowerupButtonInterractable(false);
      this.View.SetClaimButtonInterractable(false);
      this.View.SwitchPurchaseButtonToEmpty();
    }

    private void OnCompletedIslandsTutorialStateEntered(
      CompletedIslandsTutorial.TutorialStates state)
    {
      // Relies on the order of the tutorial states. Entering PirateBought locks the purchase
      // button. States up to and including PirateBought then return without further change, and
      // any later state unlocks the button.
      if (state == CompletedIslandsTutorial.TutorialStates.PirateBought)
        this.View.SetPurchasePowerupButtonInterractable(false);
      if (state <= CompletedIslandsTutorial.TutorialStates.PirateBought)
        return;
      this.View.SetPurchasePowerupButtonInterractable(true);
    }
  }
}
