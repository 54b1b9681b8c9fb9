/*
 * Singleton popup that offers spins for watching a rewarded video, or shows a countdown once the
 * bottle video cap is reached. Init must run first: it stores the bottle scale, hides the popup,
 * subscribes to floating-bottle clicks and the Android close event, and starts the timer from the
 * token countdown. Show fills in the content for the current cap state, then darkens the map, sets
 * the modal buttons, fades in and grows the bottles. Both the confirm and close paths go through
 * ClosePopup, which fades out, pauses the timer and shrinks the bottles. The modal is cleared only
 * after the fade-out finishes.
 */
using System;
using System.Collections;
using I2.Loc;
using MideRel;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.GUI.Darkbackground;
using PirateKings.Managers.Analytics;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (GUIFader))]
[RequireComponent((typeof (TimeCounter)))]
public class SpinPromotionPopup : JellySingleton<SpinPromotionPopup, SpinPromotionPopup>
{
    private const string BOTTLE_POPUP_SOURCE = "Bottle";

    public GameObject CloseButton;
    public GameObject ConfirmButton;
    public Text ConfirmButtonText;
    public Text TextLineOne;
    public Text TextLineTwo;
    public Text TimerText;
    public ScaleTween SpinBottles;
    public GameObject Beams;
    public float BeamRotationSpeed = 5f;
    public float BottlesShowTime;
    public Easing.EaseType BottlesEaseType;

    private GUIFader _guiFader;
    private Transform _beamsTranform;
    private TimeCounter _timer;
    private Vector3 _spinBottlesScale;
    private int _videoSpinAward;

    /// <summary>
    /// Recorded at the end of Show so that CloseClicked can report which trigger opened the popup.
    /// </summary>
    private PopupTrigger _lastPopupTrigger;
    public event Action OnClickedGetOffers;

    public override void Init()
    {
        JellyServiceLocator.AndroidInput.OnClosePopup += GotCloseEvent;
        _guiFader = GetComponent<GUIFader>();

        // The authored scale is saved and the bottles start at zero, so that Show can tween them
        // up to full size and ClosePopup can tween them back to zero.
        _spinBottlesScale = SpinBottles.transform.localScale;
        SpinBottles.transform.localScale = Vector3.zero;

        gameObject.SetActive(false);

        SubscribeToFloatingBottleCliked();
        _beamsTranform = Beams.transform;

        _timer = GetComponent<TimeCounter>();
        // The timer counts down from the token countdown's remaining seconds at Init time. It only
        // runs once SetContents finds the cap reached.
        _timer.Init(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.RemainingSeconds);
        _timer.OnTimerTick += UpdateTimer;
        _timer.OnTimerDone += TimerEneded;
    }

    private void SubscribeToFloatingBottleCliked()
    {
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked -= ShowPopupFromBottle;
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked += ShowPopupFromBottle;
    }

    private void ShowPopupFromBottle()
    {
        JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(Show(PopupTrigger.Bottle));
    }

    public IEnumerator Show(PopupTrigger trigger)
    {
        // When the object is inactive, it is activated and one frame end is awaited before the
        // content is set. An already active popup is refreshed straight away.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        _videoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;
        SetContents();
        JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Show(DarkBackgrounds.BackgroundType.MapBackground, 2);
        // The confirm button and the close button are made modal together, so only they can take
        // input while the popup is open.
        JellyServiceLocator.InputManager.SetModal(ConfirmButton.gameObject, CloseButton);
        StartCoroutine(_guiFader.FadeIn());
        SpinBottles.Play(_spinBottlesScale, BottlesShowTime, BottlesEaseType);

        // The logged popup type follows the cap state at open time, the same state that
        // SetContents used to choose the content.
        AnalyticsManager.LogPopupOpened(JellyServiceLocator.IncentiveManager.ReachedSpinBottleRVMaxCap ? MessagePopup.PopupType.GetIncentiveOffers_BottleRewardedVideoCapReached : MessagePopup.PopupType.GetIncentiveOffers, trigger);
        _lastPopupTrigger = trigger;
    }

    private void SetContents()
    {
        if (JellyServiceLocator.IncentiveManager.ReachedSpinBottleRVMaxCap)
        {
            ConfirmButtonText.text = PirateKingStrings.SpinPromotionPopup.OkBtnTxt;
            TextLineOne.text = PirateKingStrings.SpinPromotionPopup.NoVideosLineOne;
            TextLineTwo.text = PirateKingStrings.SpinPromotionPopup.NoVideosLineTwo;
            TimerText.gameObject.SetActive(true);
            _timer.Run();
        }
        else
        {
            ConfirmButtonText.text = PirateKingStrings.SpinPromotionPopup.GetSpinsBtnTxt;
            TextLineOne.text = PirateKingStrings.SpinPromotionPopup.VideoOfferLineOne;
            // The plural suffix is added only for awards above one. An award of 1 gives an empty
            // suffix, and an award of 3 gives "s".
            TextLineTwo.text = string.Format(PirateKingStrings.SpinPromotionPopup.VideoOfferLineTwoTemplate, _videoSpinAward, (_videoSpinAward > 1 ? "s" : string.Empty));
            TimerText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The confirm button's meaning follows the cap. When capped, it is the OK button and simply
    /// closes the popup. Otherwise it requests a video.
    /// </summary>
    public void OnConfirmButton()
    {
        if (JellyServiceLocator.IncentiveManager.ReachedSpinBottleRVMaxCap)
        {
            CloseClicked();
        }
        else
        {
            GetVideoClicked();
        }
    }

    private void UpdateTimer(TimeSpan time)
    {
        // Only the Hours, Minutes and Seconds components are passed. For example, 1:05:09 gives 1,
        // 5 and 9.
        TimerText.text = string.Format(PirateKingStrings.SpinPromotionPopup.TimerTextTemplate,
            time.Hours, time.Minutes, time.Seconds);
    }

    private void TimerEneded()
    {
        TimerText.text = PirateKingStrings.SpinPromotionPopup.TimerEndedText;
    }

    private bool GotCloseEvent()
    {
        // Returning false when hidden lets other handlers of the Android close event act.
        // Returning true reports that this popup consumed the event.
        if (!gameObject.activeSelf)
        {
            return false;
        }

        CloseClicked();
        return true;
    }

    public void GetVideoClicked()
    {
        AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers, AnalyticsManager.ExtraData.OpenedOfferwall);
        ClosePopup();

        // The popup closes before the bottle rewarded-video signal is dispatched. Subscribers to
        // OnClickedGetOffers are notified last.
        var playIncentiveVideoSignal = JellyServiceLocator.GameplayContext.GetInstance<PlayIncentiveVideoSignal>();
        playIncentiveVideoSignal.Placement = RewardedVideoPlacementType.BottleRV;
        playIncentiveVideoSignal.Dispatch();

        JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(DarkBackgrounds.BackgroundType.MapBackground);

        OnClickedGetOffers?.Invoke();
    }

    public void CloseClicked()
    {
        AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers, JellyServiceLocator.IncentiveManager.ReachedSpinBottleRVMaxCap ? AnalyticsManager.ExtraData.VideosAvailable : AnalyticsManager.ExtraData.VideosNotAvailable, _lastPopupTrigger);
        ClosePopup();
    }

    private void ClosePopup()
    {
        // The fade-out runs asynchronously. The background, timer and bottle shrink are handled at
        // once, while the modal stays in place until FadeOutCallback runs.
        _guiFader.FadeOut(FadeOutCallback);
        JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(DarkBackgrounds.BackgroundType.MapBackground);
        _timer.Pause();
        SpinBottles.Play(Vector3.zero, BottlesShowTime, BottlesEaseType);
    }

    private void FadeOutCallback()
    {
        JellyServiceLocator.InputManager.ClearModal();
    }

    private void Update()
    {
        if (Beams.activeSelf)
        {
            // The rotation is scaled by the frame time, so a speed of 5 turns the beams 5 degrees
            // per second about the z axis, whatever the frame rate.
            _beamsTranform.Rotate(0, 0, BeamRotationSpeed * Time.deltaTime);
        }
    }

    protected override void OnDestroy()
    {
        // Unsubscribes both events that Init subscribed before the base singleton teardown runs.
        JellyServiceLocator.AndroidInput.OnClosePopup -= GotCloseEvent;
        UnsubscribeToFloatingBottleCliked();
        base.OnDestroy();
    }

    private void UnsubscribeToFloatingBottleCliked()
    {
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked -= ShowPopupFromBottle; }
    
}
