/*
 * Drives one quest entry: it holds the current quest data, redraws the view from it, and turns
 * skip and claim clicks into requests to the quest manager. Each click locks input. The lock is
 * released when the manager reports a failed claim, or when the SkipQuest or CompleteQuest
 * animator trigger callback runs. Events from the view and the manager are hooked in OnRegister
 * and unhooked in OnRemove. Progress updates for the matching quest type rewrite the shared quest
 * object before the view is redrawn.
 */
using Experiments.PirateKings.Animation;
using MideRel;
using PirateKings.Framework.DataTypes.PirateQuests;
using strange.extensions.mediation.impl;
using UnityEngine;
using PirateKings.Framework.Services;
using PirateKings.Input;

[RequireComponent(typeof(Animator))]
public class QuestItemMediator : Mediator
{
    [Inject]
    public QuestItemView View { get; set; }

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public AudioManager AudioManager { get; set; }

    [Inject]
    public PirateKings.Assets.Scripts.Framework.Services.IPirateQuestsManager PirateQuestsManager { get; set; }

    private Animator _animator;
    /// <summary>
    /// Shared with the view through SetQuestItem and changed in place by progress updates; null
    /// until InitiateQuestItem or one of the update methods supplies it.
    /// </summary>
    private PirateQuest _pirateQuestData;
    private AnimatorEventTriggersController _animatorEventTriggersController;
    /// <summary>
    /// Holds the handle from the most recent skip or claim lock, which the unlock paths pass back
    /// to the input manager.
    /// </summary>
    private InputLockObject _inputLock;
    /// <summary>
    /// Set by the SkipQuest animator callback so OnEndSkipQuest knows the animation already
    /// finished; cleared once that method has redrawn the view.
    /// </summary>
    private bool _hasSkipAnimationEnded;

    #region Unity lifecyle

    public override void OnRegister()
    {
        // The animator must be cached before SubscribeToEvents, because both animation
        // subscriptions build their trigger controllers from it.
        _animator = GetComponent<Animator>();
        SubscribeToEvents();
    }

    #endregion

    public void InitiateQuestItem(PirateQuest questItemData)
    {
        // Rejects null with an error log; the update methods below do not check for null.
        if (questItemData == null)
        {
            Debugger.Log("Quest item data null", Debugger.LogLevelType.Error);
            return;
        }
        UpdateAndSetQuestItemData(questItemData);
    }

    public void UpdateAndSetQuestItemData(PirateQuest questItemData)
    {
        _pirateQuestData = questItemData;
        View.SetQuestItem(_pirateQuestData);
    }

    /// <summary>
    /// Stores new data without redrawing; the view shows it at the next SetQuestItem call, such as
    /// an animation exit callback.
    /// </summary>
    public void UpdateQuestItemData(PirateQuest questItemData)
    {
        _pirateQuestData = questItemData;
    }

    #region Private methods

    private void SubscribeToEvents()
    {
        // Removing before adding keeps a handler from being attached twice if OnRegister runs more
        // than once.
        View.SkipButtonClicked -= OnSkipButtonClicked;
        View.SkipButtonClicked += OnSkipButtonClicked;

        View.ClaimButtonClicked -= OnClaimButtonClicked;
        View.ClaimButtonClicked += OnClaimButtonClicked;

        PirateQuestsManager.EndClaimReward -= OnEndClaimReward;
        PirateQuestsManager.EndClaimReward += OnEndClaimReward;

        PirateQuestsManager.QuestProgress -= OnQuestProgressUpdated;
        PirateQuestsManager.QuestProgress += OnQuestProgressUpdated;

        SubscribeToExitSkipQuestAnimation();
        SubscribeToExitCompleteQuestAnimation();
    }

    public void OnEndSkipQuest(PirateQuestType type, bool isSuccess)
    {
        // A failed skip changes nothing here; on success the skip button's interactable state is
        // refreshed from the manager.
        if (isSuccess)
        {
            View.SetSkipButtonInteractablity(PirateQuestsManager.CanSkipQuest);

            // If the skip animation has already ended, the view is redrawn again so it shows any
            // data stored since then, and the flag is reset for the next skip.
            if (_hasSkipAnimationEnded)
            {
                View.SetQuestItem(_pirateQuestData);
                _hasSkipAnimationEnded = false;
            }
        }
    }

    private void SubscribeToExitSkipQuestAnimation()
    {
        var subscriptionsData = new AnimatorEventTriggerData[]
        {
                new AnimatorEventTriggerData("SkipQuest", null, () =>
                {
                    _hasSkipAnimationEnded = true;
                    View.SetQuestItem(_pirateQuestData);
                    View.SetLoaderState(false);
                    JellyServiceLocator.InputManager.UnlockInput(_inputLock);
                })
        };

        _animatorEventTriggersController = new AnimatorEventTriggersController(_animator, subscriptionsData);
    }

    private void SubscribeToExitCompleteQuestAnimation()
    {
        var subscriptionsData = new AnimatorEventTriggerData[]
        {
                new AnimatorEventTriggerData("CompleteQuest", null, () =>
                {
                    View.SetQuestItem(_pirateQuestData);
                    JellyServiceLocator.InputManager.UnlockInput(_inputLock);
                })
        };

        _animatorEventTriggersController = new AnimatorEventTriggersController(_animator, subscriptionsData);
    }

    private void OnClaimButtonClicked()
    {
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "ClaimQuest"));
        AudioManager.PlayFX(AudioManager.SoundFXType.UIClick);
        PirateQuestsManager.ClaimQuestReward(_pirateQuestData.Type);
    }

    private void OnEndClaimReward(PirateKings.Framework.DataTypes.PirateQuests.PirateQuestClaimResult pirateQuestClaimResult)
    {
        // Results for other quest types, or results that arrive before any data is set, are
        // ignored.
        var hasSameId = _pirateQuestData != null && pirateQuestClaimResult.Type == _pirateQuestData.Type;
        if (!hasSameId)
        {
            return;
        }

        // On a failed claim, ClaimReward is not called, so the input lock is released right away;
        // on success it stays held until the CompleteQuest callback.
        if (!pirateQuestClaimResult.Success)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            return;
        }

        View.ClaimReward(_pirateQuestData.QuestReward.RewardType);
    }

    public void OnSkipButtonClicked()
    {
        // Input is locked before the view and the manager are told, and it stays locked until the
        // SkipQuest animator callback.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "SkipQuest"));
        View.SkipQuest();
        PirateQuestsManager.SkipQuest(_pirateQuestData.Type);
    }

    private void OnQuestProgressUpdated(PirateQuestType type, int newProgress, int targetProgress)
    {
        if (_pirateQuestData == null || type != _pirateQuestData.Type)
        {
            return;
        }

        // Writes into the shared quest object, then redraws; for example, progress 3 of goal 5
        // sets QuestProgress to 3 and QuestGoal to 5.
        _pirateQuestData.QuestGoal = targetProgress;
        _pirateQuestData.QuestProgress = newProgress;
        UpdateAndSetQuestItemData(_pirateQuestData);
    }

    #endregion Private methods

    public override void OnRemove()
    {
        UnsubscribeToEvents();
    }

    private void UnsubscribeToEvents()
    {
        View.SkipButtonClicked -= OnSkipButtonClicked;
        View.ClaimButtonClicked -= OnClaimButtonClicked;
        PirateQuestsManager.EndClaimReward -= OnEndClaimReward;
        PirateQuestsManager.QuestProgress -= OnQuestProgressUpdated;
    }
}
