/*
 * Shows quest progress in a main menu tab: a completed-quests counter with a notification badge,
 * the current quest's icon and progress text, and a claim button. Quests manager events drive it.
 * A progress event sets the icon, text and slider, records whether the quest is complete, and
 * fires the QuestProgress animator trigger. Two animator state behaviours report the start of the
 * animation, where a completed quest locks input to UGUI and makes the claim button modal. They
 * also report its end, where the counter is refreshed and the lock is released. Nothing is wired
 * up when quests are disabled in the login variables.
 */
using System;
using System.Collections;
using TMPro;
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.UI;

public class QuestProgressTab : MonoBehaviour
{
    private const string QUEST_PROGRESS_ANIMATOR_TRIGGER_NAME = "QuestProgress";
    private const string QUEST_REWARD_CLAIM_ANIMATOR_TRIGGER_NAME = "QuestRewardClaimed";

    [SerializeField] private Animator _animator;
    //Quest Counter
    [Header("Completed Quests Counter")]
    [SerializeField] private Text _completedQuestsCounter;
    /// <summary>
    /// Shown only while at least one quest is completed. It is hidden while a progress animation
    /// plays.
    /// </summary>
    [SerializeField] private GameObject _completedQuestsNotification;

    //Quest Icon
    [Header("Quest Icon Settings")]
    [SerializeField] private Image _questIcon;
    [SerializeField] private Sprite _killerQuestIcon;
    [SerializeField] private Sprite _robberQuestIcon;
    [SerializeField] private Sprite _otherQuestIcon;


    //Progress bar
    [Header("Quest Progress")]
    [SerializeField] private TextMeshProUGUI[] _progressTextObjects;
    [SerializeField] private GameObject _claimButton;
    [SerializeField] private GameObject _progressBar;
    [SerializeField] private UnityEngine.UI.Slider _progressSlider;
    /// <summary>
    /// How long PlayProgressBarAnimation takes to fill the slider from 0 to the new progress.
    /// </summary>
    [SerializeField] private float _progressBarAnimationTimeInSeconds = 1f;

    /// <summary>
    /// Stored by SetQuestProgress for the slider animation.
    /// </summary>
    private int _newQuestProgress;
    private int _totalQuestProgress;

    /// <summary>
    /// Both behaviours are looked up on the animator in Start. They stay null when quests are
    /// disabled.
    /// </summary>
    private QuestProgressEndStateBehaviour _questProgressEndStateBehaviour;
    private QuestProgressStateBehaviour _questProgressStateBehaviour;

    private InputLockObject _inputLock;
    /// <summary>
    /// True when the new progress reaches the total. Read at animation start and at animation end
    /// to decide on the input lock.
    /// </summary>
    private bool _isQuestCompleted;

    public void OnClaimButtonClicked()
    {
        // Setting ClaimedQuestReward makes the end state behaviour open the quests menu when the
        // animator leaves its state.
        _animator.SetTrigger(QUEST_REWARD_CLAIM_ANIMATOR_TRIGGER_NAME);
        _questProgressEndStateBehaviour.ClaimedQuestReward = true;
        AnalyticsManager.LogQuestClaimMenu();
    }

    private void Start()
    {
        // With quests disabled, nothing is subscribed and both behaviour fields stay null.
        if (!LoginResponseContainer.LoginResponse.Variables.quests_enabled)
        {
            return;
        }
        SubscribeToQuestsManager();
        // GetBehaviour returns the first behaviour of that type in the animator's controller, or
        // null if there is none.
        _questProgressEndStateBehaviour = _animator.GetBehaviour<QuestProgressEndStateBehaviour>();
        _questProgressStateBehaviour = _animator.GetBehaviour<QuestProgressStateBehaviour>();
        // Must come after the GetBehaviour calls, because it dereferences both fields without null
        // checks.
        SubscribeToQuestProgressAnimation();
    }

    private void OnDestroy()
    {
        UnsubscribeFromQuestsManager();
        UnsubscribeFromQuestProgressAnimation();
    }

    private void UnsubscribeFromQuestProgressAnimation()
    {
        // The null checks cover the disabled-quests case, where Start returned early.
        if (_questProgressEndStateBehaviour != null)
        {
            _questProgressEndStateBehaviour.QuestProgressAnimationEnded -= OnQuestProgressAnimationEnded;
        }

        if (_questProgressStateBehaviour != null)
        {
            _questProgressStateBehaviour.QuestProgressAnimationStarted -= OnQuestProgressAnimationStarted;
        }
    }

    private void UnsubscribeFromQuestsManager()
    {
        UnsubscribeFromQuestsManagerInitialize();
        UnsubscribeFromQuestsProgress();
        UnsubscribeFromQuestsCompleted();
        UnsubscribeFromQuestsClaimed();
    }

    private void SubscribeToQuestsManager()
    {
        SubscribeToQuestsManagerInitialize();
        SubscribeToQuestsProgress();
        SubscribeToQuestsCompleted();
        SubscribeToQuestsClaimed();
    }

    private void SubscribeToQuestProgressAnimation()
    {
        // Removing before adding keeps one handler per event.
        _questProgressEndStateBehaviour.QuestProgressAnimationEnded -= OnQuestProgressAnimationEnded;
        _questProgressEndStateBehaviour.QuestProgressAnimationEnded += OnQuestProgressAnimationEnded;

        _questProgressStateBehaviour.QuestProgressAnimationStarted -= OnQuestProgressAnimationStarted;
        _questProgressStateBehaviour.QuestProgressAnimationStarted += OnQuestProgressAnimationStarted;
    }

    private void OnQuestProgressAnimationEnded()
    {
        // Restores the badge that was hidden when the animation started.
        SetCompletedQuestsCounter();
        if (_isQuestCompleted)
        {
            // Releases the modal and the lock taken in OnQuestProgressAnimationStarted. Both steps
            // are decided by the same _isQuestCompleted flag.
            MideRel.JellyServiceLocator.InputManager.RemoveFromModals(_claimButton);
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }
    }

    private void OnQuestProgressAnimationStarted()
    {
        if (_isQuestCompleted)
        {
            // A completed quest locks input to UGUI and registers the claim button as modal until
            // the animation ends.
            _inputLock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Quest Progress Tab", "Quest Progress notification"));
            MideRel.JellyServiceLocator.InputManager.AddToModal(_claimButton);
        }
        // The badge is hidden for every progress animation, whether the quest is complete or not.
        _completedQuestsNotification.SetActive(false);
    }

    private void SubscribeToQuestsManagerInitialize()
    {
        MideRel.JellyServiceLocator.QuestsManager.Initialized -= OnQuestsManagerInitialized;
        MideRel.JellyServiceLocator.QuestsManager.Initialized += OnQuestsManagerInitialized;
    }

    private void SubscribeToQuestsClaimed()
    {
        MideRel.JellyServiceLocator.QuestsManager.EndClaimReward -= OnQuestRewardClaimed;
        MideRel.JellyServiceLocator.QuestsManager.EndClaimReward += OnQuestRewardClaimed;
    }

    private void SubscribeToQuestsCompleted()
    {
        MideRel.JellyServiceLocator.QuestsManager.QuestComplete -= OnQuestComplete;
        MideRel.JellyServiceLocator.QuestsManager.QuestComplete += OnQuestComplete;
    }

    private void SubscribeToQuestsProgress()
    {
        MideRel.JellyServiceLocator.QuestsManager.QuestProgress -= OnQuestProgress;
        MideRel.JellyServiceLocator.QuestsManager.QuestProgress += OnQuestProgress;
    }

    private void UnsubscribeFromQuestsManagerInitialize()
    {
        MideRel.JellyServiceLocator.QuestsManager.Initialized -= OnQuestsManagerInitialized;
    }

    private void UnsubscribeFromQuestsClaimed()
    {
        MideRel.JellyServiceLocator.QuestsManager.EndClaimReward -= OnQuestRewardClaimed;
    }

    private void UnsubscribeFromQuestsCompleted()
    {
        MideRel.JellyServiceLocator.QuestsManager.QuestComplete -= OnQuestComplete;
    }


    private void OnQuestsManagerInitialized(bool success)
    {
        SetCompletedQuestsCounter();
    }

    private void OnQuestRewardClaimed(PirateQuestClaimResult claimResult)
    {
        // A failed claim leaves the counter as it was.
        if (claimResult.Success)
        {
            SetCompletedQuestsCounter();
        }
    }

    private void OnQuestComplete(PirateQuestType questType)
    {
        SetCompletedQuestsCounter();
    }


    private void SetCompletedQuestsCounter()
    {
        int questsCompleted = MideRel.JellyServiceLocator.QuestsManager.CompletedQuestsAmount;
        _completedQuestsCounter.text = questsCompleted.ToString();

        bool anyQuestsCompleted = questsCompleted > 0;
        // For example, 0 completed hides the badge, and 1 or more shows it.
        _completedQuestsNotification.gameObject.SetActive(anyQuestsCompleted);
    }

    private void UnsubscribeFromQuestsProgress()
    {
        if (!LoginResponseContainer.LoginResponse.Variables.quests_enabled)
        {
            return;
        }
        MideRel.JellyServiceLocator.QuestsManager.QuestProgress -= OnQuestProgress;
    }

    /// <summary>
    /// Order matters here. SetQuestProgress writes the completion flag into the state behaviour
    /// before the trigger fires, so its OnStateEnter passes the right value to the animator.
    /// </summary>
    private void OnQuestProgress(PirateQuestType questType, int newProgress, int totalProgress)
    {
        SetQuestImage(questType);
        SetQuestProgress(newProgress, totalProgress);
        _animator.SetTrigger(QUEST_PROGRESS_ANIMATOR_TRIGGER_NAME);
        // Cleared so that this progress animation does not open the quests menu on exit unless the
        // claim button is pressed afterward.
        _questProgressEndStateBehaviour.ClaimedQuestReward = false;
    }

    private void SetQuestProgress(int newProgress, int totalProgress)
    {
        // Each new progress update starts with the bar visible and the claim button hidden.
        _claimButton.SetActive(false);
        _progressBar.SetActive(true);

        _newQuestProgress = newProgress;
        _totalQuestProgress = totalProgress;
        // For example, 10 of 10 or 12 of 10 counts as complete and 7 of 10 does not. A total of 0
        // always counts as complete.
        _isQuestCompleted = newProgress >= totalProgress;

        foreach (var textObj in _progressTextObjects)
        {
            // Every text object gets the same newProgress/totalProgress string.
            textObj.text = $"{CashAmountFormatHelper.GetStringForAmountKM(newProgress)}/{CashAmountFormatHelper.GetStringForAmountKM(totalProgress)}";
        }

        // The slider starts empty, and its maxValue is set to the total.
        _progressSlider.value = 0;
        _progressSlider.maxValue = totalProgress;
        _questProgressStateBehaviour.IsQuestCompleted = _isQuestCompleted;
    }
    private IEnumerator PlayProgressBarAnimation()
    {
        float timer = 0f;
        // Runs until the slider reaches the new progress. For example, with 5 over one second the
        // value is 2.5 at half a second. With new progress of 0 the loop ends at once.
        while (_progressSlider.value < _newQuestProgress)
        {
            _progressSlider.value = Mathf.Lerp(0f, _newQuestProgress, timer / _progressBarAnimationTimeInSeconds);
            timer += Time.deltaTime;
            yield return null;
        }
        yield return null;
        // After one more frame, a completed quest swaps the bar for the claim button.
        _progressBar.SetActive(!_isQuestCompleted);
        _claimButton.SetActive(_isQuestCompleted);
    }
    private void SetQuestImage(PirateQuestType questType)
    {
        switch (questType)
        {
            case PirateQuestType.Killer:
                _questIcon.sprite = _killerQuestIcon;
                break;
            case PirateQuestType.Robber:
                _questIcon.sprite = _robberQuestIcon;
                break;
            case PirateQuestType.Other:
                _questIcon.sprite = _otherQuestIcon;
                break;
            default:
                // Any quest type without an icon throws.
                throw new ArgumentOutOfRangeException(nameof(questType), questType, null);
        }
    }
}
