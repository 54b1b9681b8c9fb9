/*
 * Fills one quest card from a PirateQuest and plays its new, skip and complete animations on the
 * required Animator. SetQuestItem has to run before the other calls matter: it hides the spinner,
 * writes the texts and progress bar, picks the reward icon and decides whether the claim or the
 * skip button shows. Button clicks are only passed on as events. SkipQuest and ClaimReward are the
 * public entry points that fire the matching trigger, and ClaimReward also feeds the burn material
 * for as long as the completion clip lasts.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.Framework.Services;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The attribute makes Unity add an Animator alongside this view, so the lazy getter's GetComponent
/// has one to find.
/// </summary>
[RequireComponent(typeof(Animator))]
public class QuestItemView : View
{
    private const string NEW_QUEST_TRIGGER = "NewQuest";
    private const string SKIP_QUEST_TRIGGER = "SkipQuest";
    private const string COMPLETE_QUEST_TRIGGER = "CompleteQuest";
    /// <summary>
    /// Shader float on the burn effect's material that UpdateBurnValue overwrites every frame with
    /// _burnValue.
    /// </summary>
    private const string BURN_MATERIAL_PROPERTY_NAME = "_SrcFactor";
    
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private TextMeshProUGUI _rewardAmount;
    [SerializeField] private TextMeshProUGUI _fillBarTextUnderlay;
    [SerializeField] private TextMeshProUGUI _fillBarTextOverlay;
    [SerializeField] private UnityEngine.UI.Slider _fillBarSlider;
    [SerializeField] private GameObject[] _rewardIconImages;
    [SerializeField] private UnityEngine.UI.Button _skipButton;
    [SerializeField] private Button _claimButton;
    [SerializeField] private Image _burnEffect;
    /// <summary>
    /// Only read in this class, by UpdateBurnValue, which pushes whatever value it holds on each
    /// frame of the claim clip into the burn material.
    /// </summary>
    [SerializeField] public float _burnValue;
    [SerializeField] private GameObject _loadSpinner;

    [Inject]
    public AudioManager AudioManager { get; set; }

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public PirateKings.Assets.Scripts.Framework.Services.IPirateQuestsManager PirateQuestsManager { get; set; }

    public event Action SkipButtonClicked;
    public event Action ClaimButtonClicked;

    private Animator _animator;

    /// <summary>
    /// Looked up once on first use and then reused from _animator.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public void SetQuestItem(PirateQuest questData)
    {
        // A null quest logs an error and leaves the card exactly as it was, spinner included.
        if (questData == null)
        {
            Debugger.Log("questData null", Debugger.LogLevelType.Error);
            return;
        }

        // Turns off the spinner that SkipQuest switched on, so receiving the next quest ends the
        // skip wait.
        _loadSpinner.SetActive(false);

        SetTexts(questData);
        SetFillBar(questData);
        SetRewardIcon(questData.QuestReward.RewardType);
        SetButtons(questData.IsCompleted);

        Animator.SetTrigger(NEW_QUEST_TRIGGER);
    }

    private void SetTexts(PirateQuest questData)
    {
        _title.text = questData.Name;
        _description.text = questData.Description;
        _rewardAmount.text = questData.QuestReward.Amount.ToString("N0");
    }

    private void SetFillBar(PirateQuest questItemData)
    {
        var currentProgress = questItemData.QuestProgress.ToString("N0");
        var targetProgress = questItemData.QuestGoal.ToString("N0");
        var progressStr = $"{currentProgress}/{targetProgress}";

        _fillBarTextOverlay.text = progressStr;
        _fillBarTextUnderlay.text = progressStr;

        // The float cast makes this a fractional division, for example 30 / 120 gives 0.25 and a
        // size of 25 instead of 0.
        float progress = (float)questItemData.QuestProgress / questItemData.QuestGoal;
        float size = progress * 100;

        // No progress hides the bar. Otherwise the value is kept between 6 and 100, so 2 / 100
        // (size 2) still draws a sliver of 6, and an overshoot such as 150 stops at 100.
        _fillBarSlider.gameObject.SetActive(size > 0);
        _fillBarSlider.value = Mathf.Clamp(size, 6, 100);
    }

    private void SetRewardIcon(RewardType questRewardType)
    {
        for (int i = 0; i < _rewardIconImages.Length; i++)
        {
            // The reward type's integer value is the index of its icon, so array order must follow
            // the enum. A value past the array's end leaves every icon hidden.
            var isActiveImage = i == (int)questRewardType;
            _rewardIconImages[i].SetActive(isActiveImage);
        }
    }

    private void SetButtons(bool canClaim)
    {
        // A completed quest offers the claim button, and any other quest offers skip.
        if (canClaim)
        {
            SetClaimButton();
        }
        else
        {
            SetSkipButton();
        }
    }

    private void SetClaimButton()
    {
        _claimButton.gameObject.SetActive(true);
        _skipButton.gameObject.SetActive(false);
    }

    private void SetSkipButton()
    {
        _skipButton.gameObject.SetActive(true);
        _claimButton.gameObject.SetActive(false);

        // The skip button shows either way, but it only reacts when the manager reports
        // CanSkipQuest. The public setter below lets outside code refresh this later.
        SetSkipButtonInteractablity(PirateQuestsManager.CanSkipQuest);
    }

    public void SetSkipButtonInteractablity(bool isInteractable)
    {
        _skipButton.interactable = isInteractable;
    }

    public void ReportClaimButtonCilcked()
    {
        ClaimButtonClicked.SafeInvoke();
    }

    public void ClaimReward(RewardType type)
    {
        Animator.SetTrigger(COMPLETE_QUEST_TRIGGER);
        PlaySoundForClaimReward(type);

        // The burn loop runs through the injected coroutine service, not on this MonoBehaviour.
        CoroutineService.StartCoroutine(UpdateBurnValueAfterTrigger());
    }

    private IEnumerator UpdateBurnValueAfterTrigger()
    {
        // Waits one frame so the animator has acted on the complete trigger. In the same frame it
        // would still report the previous clip.
        yield return null;
        // During a transition the incoming clip is the completion one, so its info is read. With
        // no clips the length is 0 and UpdateBurnValue returns without writing.
        AnimatorClipInfo[] clips = Animator.IsInTransition(0) ? Animator.GetNextAnimatorClipInfo(0) : Animator.GetCurrentAnimatorClipInfo(0);
        float clipLength = clips.Length > 0 ? clips[0].clip.length : 0f;
        yield return UpdateBurnValue(clipLength);
    }

    private void PlaySoundForClaimReward(RewardType type)
    {
        // Reward types without a case here play no sound.
        switch (type)
        {
            case RewardType.Cash:
                AudioManager.PlayFX(AudioManager.SoundFXType.CashGiftClaimed);
                break;
            case RewardType.Spin:
                AudioManager.PlayFX(AudioManager.SoundFXType.SpinsGiftClaimed);
                break;
            case RewardType.DailyCoin:
                AudioManager.PlayFX(AudioManager.SoundFXType.DailyCoinGiftClaimed);
                break;
            case RewardType.Star:
                AudioManager.PlayFX(AudioManager.SoundFXType.ShieldGiftClaimed);
                break;
        }
    }

    public void SkipQuest()
    {
        AudioManager.PlayFX(AudioManager.SoundFXType.UIClick);
        Animator.SetTrigger(SKIP_QUEST_TRIGGER);

        // The spinner stays up until SetLoaderState(false) or the next SetQuestItem hides it.
        SetLoaderState(true);

        AudioManager.PlayFX(AudioManager.SoundFXType.TopMenuShow);
    }

    public void SetLoaderState(bool isActive)
    {
        _loadSpinner.SetActive(isActive);
    }

    public void ReportSkipButtonClicked()
    {
        SkipButtonClicked.SafeInvoke();
    }

    public IEnumerator UpdateBurnValue(float length)
    {
        // An absolute end time: with Time.time at 10 and a length of 1.5, the material is written
        // once per frame until 11.5.
        float updateDuration = Time.time + length;

        while (Time.time < updateDuration)
        {
            _burnEffect.material.SetFloat(BURN_MATERIAL_PROPERTY_NAME, _burnValue);
            yield return null;
        }
    }

}
