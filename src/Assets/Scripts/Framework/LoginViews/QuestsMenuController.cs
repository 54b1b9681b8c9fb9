/*
 * Drives the quests menu panel. When quests are enabled in the login variables, it waits for the
 * quests manager to initialize and then fills three quest item mediators from it. After that it
 * keeps them and the player resource status bar in step with manager events. Start subscribes to
 * the manager and the event bus. InitializeQuests either shows a retry panel or binds the
 * mediators, and claim and skip results then refresh only the matching quest. OnDestroy removes
 * every handler that Start added.
 */
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.Framework.Views.Player;
using UnityEngine;
using PirateKings.Assets.Scripts.Framework.Services;

public class QuestsMenuController : MonoBehaviour
{
    /// <summary>
    /// Must hold at least three entries in a fixed order (killer, robber, other quest item), and
    /// each must carry a QuestItemMediator.
    /// </summary>
    [SerializeField]
    private GameObject[] _questItemsGameObjects;

    [SerializeField]
    private GameObject _loadingSpinner;

    [SerializeField]
    private GameObject _badConnection;

    [SerializeField]
    private PlayerResourcesStatusBarView _StatusBar;

    /// <summary>
    /// Null until InitializeQuests succeeds; the claim and skip handlers assume these have been
    /// assigned.
    /// </summary>
    private QuestItemMediator _killerQuest;
    private QuestItemMediator _robberQuest;
    private QuestItemMediator _otherQuest;

    #region Unity Methods

    public void Start()
    {
        // When quests are disabled the menu object is removed before any handler is attached, so
        // OnDestroy only removes handlers that were never added, which does nothing.
        if (!LoginResponseContainer.LoginResponse.Variables.quests_enabled)
        {
            Destroy(gameObject);
            return;
        }

        SubscribeToEvents();
        UpdateStatusBarInfo();
    }

    #endregion

    #region Events

    private void SubscribeToEvents()
    {
        IPirateQuestsManager questsManager = MideRel.JellyServiceLocator.QuestsManager;
        // If the manager finished before this menu started, the Initialized event has already
        // fired, so the quests are bound right away; IsInitialized is true here, so the success
        // path runs.
        if (questsManager.IsInitialized)
        {
            InitializeQuests(questsManager.IsInitialized);
        }
        // Removing each handler before adding it keeps at most one subscription per handler even
        // if this runs more than once.
        questsManager.Initialized -= InitializeQuests;
        questsManager.Initialized += InitializeQuests;

        questsManager.EndSkipQuest -= OnEndSkipQuest;
        questsManager.EndSkipQuest += OnEndSkipQuest;

        questsManager.EndClaimReward -= OnEndClaimReward;
        questsManager.EndClaimReward += OnEndClaimReward;

        MideRel.JellyServiceLocator.GameplayEventBus.MenuDragBegin -= UpdateStatusBarInfo;
        MideRel.JellyServiceLocator.GameplayEventBus.MenuDragBegin += UpdateStatusBarInfo;
    }

    private void UnsubscribeToInitialized()
    {
        MideRel.JellyServiceLocator.QuestsManager.Initialized -= InitializeQuests;
    }

    private void InitializeQuests(bool isSuccess)
    {
        IPirateQuestsManager questsManager = MideRel.JellyServiceLocator.QuestsManager;
        _loadingSpinner.SetActive(false);

        // On failure the Initialized handler stays attached, so the retry button's Initialize call
        // reports back here.
        if (!isSuccess)
        {
            _badConnection.SetActive(true);
            return;
        }
        _killerQuest = _questItemsGameObjects[0].GetComponent<QuestItemMediator>();
        _robberQuest = _questItemsGameObjects[1].GetComponent<QuestItemMediator>();
        _otherQuest = _questItemsGameObjects[2].GetComponent<QuestItemMediator>();

        _killerQuest.InitiateQuestItem(questsManager.KillerQuest);
        _robberQuest.InitiateQuestItem(questsManager.RobberQuest);
        _otherQuest.InitiateQuestItem(questsManager.OtherQuest);

        // After a successful bind, later Initialized events no longer rebind the mediators.
        UnsubscribeToInitialized();
    }


    /// <summary>
    /// Swaps the error panel for the spinner and reruns manager initialization; the outcome arrives
    /// through InitializeQuests.
    /// </summary>
    public void RetryButtonClicked()
    {
        MideRel.JellyServiceLocator.AudioManager.PlayFX(AudioManager.SoundFXType.UIClick, false, 0f, 1f);

        _badConnection.SetActive(false);
        _loadingSpinner.SetActive(true);

        MideRel.JellyServiceLocator.QuestsManager.Initialize();
    }

    /// <summary>
    /// Coins come from the slot machine singleton and the rest from the latest player image; this
    /// runs on Start and on every menu drag start.
    /// </summary>
    private void UpdateStatusBarInfo()
    {
        var clientKingManager = MideRel.JellyServiceLocator.CkmClient;
        int coinCount = SlotMachine.Instance.CoinCount;
        long cash = clientKingManager.LatestPlayerImage.Cash;
        int spins = clientKingManager.LatestPlayerImage.Spins;
        int shieldCount = clientKingManager.LatestPlayerImage.Shields;
        int rankPoints = clientKingManager.LatestPlayerImage.RankPoints;

        _StatusBar.InitializeStatusBar(cash, spins, coinCount, shieldCount, rankPoints);
    }

    #endregion

    #region Claim Reward

    /// <summary>
    /// Failed claims change nothing; a success refreshes the claimed quest's item and then animates
    /// the reward on the status bar.
    /// </summary>
    private void OnEndClaimReward(PirateQuestClaimResult claimResult)
    {
        if (!claimResult.Success)
        {
            return;
        }

        UpdateQuestItemData(claimResult.Type);
        UpdateStatusBar(claimResult);
    }

    private void UpdateQuestItemData(PirateQuestType pirateQuestType)
    {
        IPirateQuestsManager questsManager = MideRel.JellyServiceLocator.QuestsManager;
        switch (pirateQuestType)
        {
            case PirateQuestType.Killer:
                _killerQuest.UpdateQuestItemData(questsManager.KillerQuest);
                break;

            case PirateQuestType.Robber:
                _robberQuest.UpdateQuestItemData(questsManager.RobberQuest);
                break;

            case PirateQuestType.Other:
                _otherQuest.UpdateQuestItemData(questsManager.OtherQuest);
                break;

            default:
                Debugger.Log(" not valid pirateQuestType", Debugger.LogLevelType.Error);
                break;
        }
    }

    /// <summary>
    /// Only cash keeps the full Amount, while spins, daily coins and stars cast it to int; reward
    /// types outside these four play no animation.
    /// </summary>
    private void UpdateStatusBar(PirateQuestClaimResult claimResult)
    {
        switch (claimResult.Valuable.RewardType)
        {
            case RewardType.Cash:
                _StatusBar.PlayCashClaimed(claimResult.Valuable.Amount);
                break;

            case RewardType.Spin:
                _StatusBar.PlaySpinsClaimed((int)claimResult.Valuable.Amount);
                break;

            case RewardType.DailyCoin:
                _StatusBar.PlayDailyCoinClaimed((int)claimResult.Valuable.Amount);
                break;

            case RewardType.Star:
                _StatusBar.PlayStarsClaimed((int)claimResult.Valuable.Amount);
                break;
        }
    }

    #endregion

    #region skip timer

    /// <summary>
    /// After the skipped quest is refreshed, every mediator gets the event with the quest type so
    /// each can decide whether it applies.
    /// </summary>
    private void OnEndSkipQuest(PirateQuestType pirateQuestType, bool isSuccess)
    {
        if (!isSuccess)
        {
            return;
        }
        UpdateQuestItemData(pirateQuestType);

        _killerQuest.OnEndSkipQuest(pirateQuestType, isSuccess);
        _robberQuest.OnEndSkipQuest(pirateQuestType, isSuccess);
        _otherQuest.OnEndSkipQuest(pirateQuestType, isSuccess);
    }

    #endregion

    /// <summary>
    /// Uses the same type-to-mediator routing as UpdateQuestItemData, but calls each mediator's
    /// UpdateAndSetQuestItemData.
    /// </summary>
    private void UpdateAndSetQuestItemData(PirateQuestType pirateQuestType)
    {
        IPirateQuestsManager questsManager = MideRel.JellyServiceLocator.QuestsManager;
        switch (pirateQuestType)
        {
            case PirateQuestType.Killer:
                _killerQuest.UpdateAndSetQuestItemData(questsManager.KillerQuest);
                break;

            case PirateQuestType.Robber:
                _robberQuest.UpdateAndSetQuestItemData(questsManager.RobberQuest);
                break;

            case PirateQuestType.Other:
                _otherQuest.UpdateAndSetQuestItemData(questsManager.OtherQuest);
                break;

            default:
                Debugger.Log(" not valid pirateQuestType", Debugger.LogLevelType.Error);
                break;
        }
    }

    /// <summary>
    /// Detaches every handler added in SubscribeToEvents so the services stop calling into a
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        IPirateQuestsManager questsManager = MideRel.JellyServiceLocator.QuestsManager;
        questsManager.Initialized -= InitializeQuests;
        questsManager.EndSkipQuest -= OnEndSkipQuest;
        questsManager.EndClaimReward -= OnEndClaimReward;

        MideRel.JellyServiceLocator.GameplayEventBus.MenuDragBegin -= UpdateStatusBarInfo;
    }
}
