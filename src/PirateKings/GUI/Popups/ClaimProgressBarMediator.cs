/*
 * Drives the island claim progress bar. It mirrors the gold collector's amount, fill percentage
 * and claim eligibility on the view, passes claim presses to the collector, and animates the bar
 * back to zero after a successful claim. OnRegister creates the shared ClaimDataSynchronizer and,
 * when powerups are enabled in the login variables, hands it and the view to a powerup decorator.
 * View and tutorial handlers stay attached from OnRegister to OnRemove. Collector and localization
 * handlers are attached only between the view's BeforeShow and BeforeHide.
 */
using I2.Loc;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Helpers;
using System;
using UnityEngine;

namespace PirateKings.GUI.Popups
{
  public class ClaimProgressBarMediator : strange.extensions.mediation.impl.Mediator
  {
    /// <summary>
    /// Extra seconds added to the view's claim animation time when pausing the collector's
    /// continuous updates, so the pause lasts slightly longer than the tween.
    /// </summary>
    private const float CLAIM_ANIMATION_TIME_WAIT_ADDITION = 0.2f;
    private ClaimProgressBarPowerupDecorator _powerupClaimBarDecorator;
    private ClaimDataSynchronizer _claimDataSynchronizer;

    [Inject]
    public ClaimProgressBarView View { get; set; }

    public override void OnRegister()
    {
      base.OnRegister();
      // The synchronizer is created before the decorator because the decorator also refreshes bar
      // data through it after a powerup purchase.
      this._claimDataSynchronizer = new ClaimDataSynchronizer(this.View);
      if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
      {
        // The decorator exists only when powerups are enabled and otherwise stays null, which is
        // why OnRemove checks it before disposing.
        this._powerupClaimBarDecorator = JellyServiceLocator.GameplayContext.GetInstance<ClaimProgressBarPowerupDecorator>();
        this._powerupClaimBarDecorator.SetTargetView(this.View, this._claimDataSynchronizer);
      }
      this.SubscribeToCompletedIslandTutorialEvents();
      this.SubscribeToViewEvents();
    }

    public override void OnRemove()
    {
      if (this._powerupClaimBarDecorator != null)
        this._powerupClaimBarDecorator.Dispose();
      this.UnsubscribeFromCompletedIslandsTutorialEvents();
      this.UnsubscribeFromViewEvents();
      // Game events are removed here as well, which covers the case where the view is removed
      // while still shown; removing a handler that was never added has no effect on a C# event.
      this.UnsubscribeFromGameEvents();
      base.OnRemove();
    }

    private void SubscribeToViewEvents()
    {
      // Each handler is removed before it is added, so repeated calls leave one subscription. The
      // tweener handlers send animated values through the same methods that handle live collector
      // updates.
      this.View.ClaimButtonPressed -= new System.Action(this.OnClaimButtonPressed);
      this.View.ClaimButtonPressed += new System.Action(this.OnClaimButtonPressed);
      this.View.BeforeShow -= new System.Action(this.OnBeforeViewShow);
      this.View.BeforeShow += new System.Action(this.OnBeforeViewShow);
      this.View.BeforeHide -= new System.Action(this.OnBeforeViewHide);
      this.View.BeforeHide += new System.Action(this.OnBeforeViewHide);
      this.View.GoldFillProgressTweener.OnValueChanged -= new ValueToTween.ValueToHandler(this.OnGoldFillProgressTweenChanged);
      this.View.GoldFillProgressTweener.OnValueChanged += new ValueToTween.ValueToHandler(this.OnGoldFillProgressTweenChanged);
      this.View.GoldFillProgressTweener.OnTweenComplete -= new JellyTween.TweenCompleteHandler(this.OnGoldFillProgressComplete);
      this.View.GoldFillProgressTweener.OnTweenComplete += new JellyTween.TweenCompleteHandler(this.OnGoldFillProgressComplete);
      this.View.GoldAmountTweenWrapper.ValueChanged -= new Action<long>(this.OnGoldAmountTweenChanged);
      this.View.GoldAmountTweenWrapper.ValueChanged += new Action<long>(this.OnGoldAmountTweenChanged);
    }

    private void UnsubscribeFromViewEvents()
    {
      this.View.ClaimButtonPressed -= new System.Action(this.OnClaimButtonPressed);
      this.View.BeforeShow -= new System.Action(this.OnBeforeViewShow);
      this.View.BeforeHide -= new System.Action(this.OnBeforeViewHide);
      this.View.GoldFillProgressTweener.OnTweenComplete -= new JellyTween.TweenCompleteHandler(this.OnGoldFillProgressComplete);
      this.View.GoldFillProgressTweener.OnValueChanged -= new ValueToTween.ValueToHandler(this.OnGoldFillProgressTweenChanged);
      this.View.GoldAmountTweenWrapper.ValueChanged -= new Action<long>(this.OnGoldAmountTweenChanged);
    }

    private void SubscribeToCompletedIslandTutorialEvents()
    {
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialCurrentStateExited -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialCurrentStateExited);
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialCurrentStateExited += new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialCurrentStateExited);
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered += new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);
    }

    private void UnsubscribeFromCompletedIslandsTutorialEvents()
    {
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialCurrentStateExited -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialCurrentStateExited);
      JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= new System.Action<CompletedIslandsTutorial.TutorialStates>(this.OnCompletedIslandsTutorialStateEntered);
    }

    private void SubscribeToGameEvents()
    {
      LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizationManagerOnOnLocalizeEvent);
      LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(this.LocalizationManagerOnOnLocalizeEvent);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldAmount -= new System.Action<long>(this.UpdateGoldAmount);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldAmount += new System.Action<long>(this.UpdateGoldAmount);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldPercentage -= new System.Action<float>(this.GoldPercentageChanged);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldPercentage += new System.Action<float>(this.GoldPercentageChanged);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.PurchasedPirateSuccess -= new System.Action(this.OnPurchasePirateSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.PurchasedPirateSuccess += new System.Action(this.OnPurchasePirateSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPassedClaimThreshold -= new System.Action<bool>(this.OnGoldPassedClaimTrashold);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPassedClaimThreshold += new System.Action<bool>(this.OnGoldPassedClaimTrashold);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ChangedLockState -= new System.Action<bool>(this.OnChangedLockState);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ChangedLockState += new System.Action<bool>(this.OnChangedLockState);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldSuccess -= new System.Action<long>(this.OnClaimGoldSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldSuccess += new System.Action<long>(this.OnClaimGoldSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldFailed -= new System.Action(this.OnClaimGoldFailed);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldFailed += new System.Action(this.OnClaimGoldFailed);
    }

    private void UnsubscribeFromGameEvents()
    {
      LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizationManagerOnOnLocalizeEvent);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldAmount -= new System.Action<long>(this.UpdateGoldAmount);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.UpdateGoldPercentage -= new System.Action<float>(this.GoldPercentageChanged);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.PurchasedPirateSuccess -= new System.Action(this.OnPurchasePirateSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPassedClaimThreshold -= new System.Action<bool>(this.OnGoldPassedClaimTrashold);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ChangedLockState -= new System.Action<bool>(this.OnChangedLockState);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldSuccess -= new System.Action<long>(this.OnClaimGoldSuccess);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGoldFailed -= new System.Action(this.OnClaimGoldFailed);
    }

    private void OnBeforeViewShow()
    {
      // Bar data is refreshed before subscribing, so the view opens with current values and later
      // changes arrive as collector events.
      this._claimDataSynchronizer.UpdateClaimBarData();
      this.SubscribeToGameEvents();
    }

    private void OnBeforeViewHide() => this.UnsubscribeFromGameEvents();

    private void OnPurchasePirateSuccess() => this._claimDataSynchronizer.UpdateClaimBarData();

    private void LocalizationManagerOnOnLocalizeEvent() => this._claimDataSynchronizer.UpdateClaimBarData();

    private void UpdateGoldAmount(long goldAmount)
    {
      // The amount gets culture-specific thousands separators and a dollar prefix; for example,
      // 1234567 becomes "$1,234,567" under an English culture.
      string goldAmountString = string.Format("${0:n0}", goldAmount.ToString("N0"));
      this.View.SetCurrentGoldAmount(goldAmountString);
    }

    private void GoldPercentageChanged(float percentage)
    {
      // Both the fill and the claim button state follow the percentage. This also runs for each
      // value the fill tween reports, so the button tracks the animated value.
      this.View.SetGoldProgressPercentage(percentage);
      this.View.UpdateClaimButtonState(percentage);
    }

    private void OnGoldPassedClaimTrashold(bool passedThreshold)
    {
      // The claim button is enabled only when the threshold is passed and the collector is
      // unlocked; every other combination disables it.
      if (passedThreshold && !JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked)
        this.View.EnableClaimButton();
      else
        this.View.DisableClaimButton();
    }

    private void OnChangedLockState(bool isLocked)
    {
      // Mirrors the threshold check: unlocking enables the button only when the collector also
      // reports CanClaim.
      if (!isLocked && JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.CanClaim)
        this.View.EnableClaimButton();
      else
        this.View.DisableClaimButton();
    }

    private void OnClaimButtonPressed()
    {
      // Presses are ignored while the collector is disabled or locked. The button becomes
      // non-interactable before ClaimGold so it cannot be pressed again while the claim is
      // pending. On success it is released when the fill tween completes, and on failure it is
      // released at once.
      if (!JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled || JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked)
        return;
      if (this.View.IsHandAnimationOn)
        this.View.TurnHandAnimationOff();
      this.View.SetClaimButtonInterractable(false);
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.ClaimGold();
    }

    private void OnClaimGoldSuccess(long amount)
    {
      // Continuous updates are paused for the animation time plus 0.2 s; a 1.0 s claim animation
      // pauses them for 1.2 s. This keeps collector updates from overwriting the bar while it
      // tweens to zero. The gold bucket pile tweens to zero over the same animation time.
      float tweenTime = this.View.ClaimAnimationTime + CLAIM_ANIMATION_TIME_WAIT_ADDITION;
      JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.PauseContinuousUpdates(tweenTime);
      this.TweenGoldProgressAndAmountToZero(this.View.ClaimAnimationTime);
      JellySingletonHolder<GoldBucket, GoldBucket>.Instance.TweenPilePercentage(0.0f, this.View.ClaimAnimationTime, null);
    }

    private void OnClaimGoldFailed() => this.View.SetClaimButtonInterractable(true);

    private void TweenGoldProgressAndAmountToZero(float tweenTime)
    {
      // Both tweens start from the displayed fill and the collector's current gold amount and end
      // at zero with the same duration, so the bar and the number reach zero together.
      this.View.GoldFillProgressTweener.Play(this.View.FillProgress, 0.0f, tweenTime, Easing.EaseType.Spring);
      this.View.GoldAmountTweenWrapper.Play(JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.CurrentGoldAmount, 0L, tweenTime);
    }

    private void OnGoldFillProgressTweenChanged(float goldPercentage) => this.GoldPercentageChanged(goldPercentage);

    private void OnGoldAmountTweenChanged(long goldAmount) => this.UpdateGoldAmount(goldAmount);

    /// <summary>
    /// Fires when the fill tween ends and releases the claim button that OnClaimButtonPressed
    /// disabled.
    /// </summary>
    private void OnGoldFillProgressComplete() => this.View.SetClaimButtonInterractable(true);

    private void OnCompletedIslandsTutorialCurrentStateExited(
      CompletedIslandsTutorial.TutorialStates state)
    {
      // Only leaving the UpgradePopupOpened tutorial state slides the bar up; other exits are
      // ignored.
      if (state != CompletedIslandsTutorial.TutorialStates.UpgradePopupOpened)
        return;
      this.View.SlideUp();
    }

    private void OnCompletedIslandsTutorialStateEntered(
      CompletedIslandsTutorial.TutorialStates state)
    {
      if (state != CompletedIslandsTutorial.TutorialStates.PirateBought)
        return;
      // At PirateBought, input becomes modal to this view's game object alone and the hand
      // animation starts; OnClaimButtonPressed turns the hand off.
      JellyServiceLocator.InputManager.SetModal(new GameObject[1]
      {
        this.View.gameObject
      });
      this.View.TurnHandAnimationOn();
    }
  }
}
