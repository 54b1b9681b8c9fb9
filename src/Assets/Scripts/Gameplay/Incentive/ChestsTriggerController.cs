/*
 * Drives a chest Animator from reward events and exposes parameterless hooks that dispatch signals
 * or play sound effects. RewardRecivedHandler sets a prize-specific opening trigger and then the
 * appear trigger. Later, when the claim-button signal fires, OnShieldRewardClaimed sets the
 * claimed trigger for that prize. Start resolves both signals from the service locator and
 * subscribes the claim listener, and OnDestroy removes it. Start must run before
 * CoinsAnimationHitsTopBar is called, because that method uses the signal cached there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.Signals.IncentiveReward;

public class ChestsTriggerController : MonoBehaviour
{
    /// <summary>
    /// Every trigger in this class is set on this Animator, so it must be assigned in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private Animator _chestAnimator;

    /// <summary>
    /// Only Cash, Stars, Shields, SlotCoins and Spins have an opening sequence in
    /// RewardRecivedHandler. Nothing, NothingWithWalk and both avatar kinds fall to its default
    /// branch.
    /// </summary>
    public enum ChestPrizeType
    {
        Nothing = 0,
        Cash = 1,
        Spins = 2,
        Stars = 3,
        Shields = 4,
        SlotCoins = 5,
        PirateAvatar = 6,
        SpecialPirateAvatar = 7,
        NothingWithWalk = 8
    };

    /// <summary>
    /// These strings are Animator parameter names, so renaming one here or in the controller breaks
    /// the match between them.
    /// </summary>
    private const string WOODEN_CHEST_OPEN_WITH_CASH_TRIGGER = "WoodenChestOpenWithCash";
    private const string WOODEN_CHEST_APPEAR_TRIGGER = "WoodenChestAppear";
    private const string WOODEN_CHEST_OPEN_TRIGGER = "WoodenChestOpen";
    private const string ITEM_EXIT_CHEST_TRIGGER = "ItemExitChest";
    private const string STAR_TRIGGER = "Star";
    private const string SHIELD_TRIGGER = "Shield";
    private const string DAILY_COIN_TRIGGER = "DailyCoin";
    private const string SPIN_BOTTLE_TRIGGER = "SpinBottle";
    private const string AVATAR_TRIGGER = "Avatar";
    private const string AVATAR_HIDE_FOR_DUPLICATE_TRIGGER = "AvatarHideForDuplicate";
    private const string AVATAR_HIDE_TRIGGER = "AvatarHide";
    private const string YOU_WON_TEXT = "ActivateYouWon";
    private const string OPEN_ON_CLICK = "OpenOnClick";

    /// <summary>
    /// Both signals are resolved in Start, and only the claim signal is listened to; the other is
    /// only dispatched.
    /// </summary>
    private IncentiveClaimButtonClickedSignal _claimedButtonClicked;
    private RewardedCoinsHitTopBarSignal _rewardedCoinsHitTopBarSignal;

    /// <summary>
    /// Maps a prize kind to the trigger set once its reward is claimed. Nothing and NothingWithWalk
    /// have no entry, so claiming either of them sets no trigger.
    /// </summary>
    private readonly IDictionary<ChestPrizeType, string> _claimedTriggers = new Dictionary<ChestPrizeType, string>()
    {
        {ChestPrizeType.Shields, "ShieldClaimed"},
        {ChestPrizeType.Stars, "StarClaimed"},
        {ChestPrizeType.Spins, "SpinsClaimed"},
        {ChestPrizeType.Cash, "CashClaimed"},
        {ChestPrizeType.SlotCoins, "DailyBonusClaimed"},
        {ChestPrizeType.PirateAvatar, "AvatarClaimed"},
        {ChestPrizeType.SpecialPirateAvatar, "SpecialAvatarClaimed"}
    };

    void Start()
    {
        _rewardedCoinsHitTopBarSignal = JellyServiceLocator.GameplayContext.GetInstance<RewardedCoinsHitTopBarSignal>();
        _claimedButtonClicked = JellyServiceLocator.GameplayContext.GetInstance<IncentiveClaimButtonClickedSignal>();

        _claimedButtonClicked.AddListener(OnShieldRewardClaimed);
    }

    /// <summary>
    /// Receives every claimed prize kind, not only shields, and looks it up in _claimedTriggers.
    /// Kinds without an entry are ignored silently instead of throwing on the dictionary lookup.
    /// </summary>
    private void OnShieldRewardClaimed(ChestPrizeType claimerdPrize)
    {
        if (_claimedTriggers.ContainsKey(claimerdPrize))
        {
            var claimedTrigger = _claimedTriggers[claimerdPrize];

            _chestAnimator.SetTrigger(claimedTrigger);
        }
    }

    #region Animations triggers
    /// <summary>
    /// Sets several triggers in the same frame, and the Animator consumes them as its transitions
    /// allow. For example, Stars sets Star, then WoodenChestOpen, then WoodenChestAppear. Cash uses
    /// a single combined open trigger instead of an item trigger plus the open trigger.
    /// </summary>
    public void RewardRecivedHandler(ChestPrizeType prizeType)
    {
        switch(prizeType)
        {
            case ChestPrizeType.Cash:
                TriggerWoodenChestOpenWithCash();
                break;
            case ChestPrizeType.Stars:
                TriggerStar();
                TriggerWoodenChestOpen();
                break;
            case ChestPrizeType.Shields:
                TriggerShield();
                TriggerWoodenChestOpen();
                break;
            case ChestPrizeType.SlotCoins:
                TriggerDailyCoin();
                TriggerWoodenChestOpen();
                break;
            case ChestPrizeType.Spins:
                TriggerSpinBottle();
                TriggerWoodenChestOpen();
                break;
            // Avatar and "nothing" prizes land here too: they log an error but still reach the
            // appear trigger below.
            default:
                Debug.LogError("VideoBonusClaimResponse not valid");
                break;
        }

        // Runs for every prize kind, including the default branch.
        TriggerWoodenChestAppear();
    }

    public void CoinsAnimationHitsTopBar()
    {
        _rewardedCoinsHitTopBarSignal.Dispatch();
    }

    /// <summary>
    /// Fetches the end signal from the service locator on each call instead of caching it in Start.
    /// </summary>
    public void RewardAnimationEnded()
    {
        JellyServiceLocator.GameplayContext.GetInstance<ChestRewardAnimationEndedSignal>().Dispatch();
    }

    void OnDestroy()
    {
        // Resolves the signal again so that the listener added in Start is removed from the same
        // instance, and a destroyed object is not called back.
        _claimedButtonClicked = JellyServiceLocator.GameplayContext.GetInstance<IncentiveClaimButtonClickedSignal>();

        _claimedButtonClicked.RemoveListener(OnShieldRewardClaimed);
    }

    private void TriggerWoodenChestOpenWithCash()
    {
        _chestAnimator.SetTrigger(WOODEN_CHEST_OPEN_WITH_CASH_TRIGGER);
    }

    private void TriggerWoodenChestAppear()
    {
        _chestAnimator.SetTrigger(WOODEN_CHEST_APPEAR_TRIGGER);
    }

    private void TriggerWoodenChestOpen()
    {
         _chestAnimator.SetTrigger(WOODEN_CHEST_OPEN_TRIGGER);
    }

    private void TriggerItemExitChest()
    {
         _chestAnimator.SetTrigger(ITEM_EXIT_CHEST_TRIGGER);
    }

    private void TriggerStar()
    {
         _chestAnimator.SetTrigger(STAR_TRIGGER);
    }

    private void TriggerShield()
    {
         _chestAnimator.SetTrigger(SHIELD_TRIGGER);
    }

    private void TriggerDailyCoin()
    {
         _chestAnimator.SetTrigger(DAILY_COIN_TRIGGER);
    }

    private void TriggerSpinBottle()
    {
         _chestAnimator.SetTrigger(SPIN_BOTTLE_TRIGGER);
    }

    private void TriggerAvatar()
    {
         _chestAnimator.SetTrigger(AVATAR_TRIGGER);
    }

    private void TriggerAvatarHideForDuplicate()
    {
         _chestAnimator.SetTrigger(AVATAR_HIDE_FOR_DUPLICATE_TRIGGER);
    }

    private void TriggerAvatarHide()
    {
         _chestAnimator.SetTrigger(AVATAR_HIDE_TRIGGER);
    }

    #endregion Animation triggers

    /// <summary>
    /// A set trigger stays pending until a transition consumes it, so ResetOpenOnClick clears an
    /// unused OpenOnClick before it can fire a later transition.
    /// </summary>
    public void TriggerOpenOnClick()
    {
         _chestAnimator.SetTrigger(OPEN_ON_CLICK);
    }

    public void ResetOpenOnClick()
    {
         _chestAnimator.ResetTrigger(OPEN_ON_CLICK);
    }

    private void TriggerUI()
    {
        // Unlike the other trigger methods, this one reports through the gameplay event bus
        // instead of touching the Animator.
        JellyServiceLocator.GameplayEventBus.ReportIncentiveChestUiTrigger();
    }

    #region Audio events methods
    /// <summary>
    /// Each audio method below plays one sound effect with the same trailing arguments, and they
    /// differ only in the effect type.
    /// </summary>
    public void PlayWoodenChestArrive()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestArrive, false, 0f, 1f);
    }
    public void PlayWoodenChestCash()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestCash, false, 0f, 1f);
    }
    public void PlayWoodenChestChestOpen1()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestChestOpen1, false, 0f, 1f);
    }
    public void PlayWoodenChestChestOpen2()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestChestOpen2, false, 0f, 1f);
    }
    public void PlayWoodenChestDailyCoin()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestDailyCoin, false, 0f, 1f);
    }
    public void PlayWoodenChestShield()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestShield, false, 0f, 1f);
    }
    public void PlayWoodenChestSpins()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestSpins, false, 0f, 1f);
    }
    public void PlaySpinsFill()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill, false, 0f, 1f);
    }
    public void PlayWheelWinSpins()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins, false, 0f, 1f);
    }
    public void PlayWoodenChestStar()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WoodenChestStar, false, 0f, 1f);
    }
    public void PlayPremiumPurchaseCash()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PremiumPurchaseCash, false, 0f, 1f);
    }
    public void PlayStarGain()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarGain, false, 0f, 1f);
    }
    #endregion
}
