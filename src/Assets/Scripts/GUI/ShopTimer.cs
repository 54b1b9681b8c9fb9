/*
 * Shows a sale countdown on a UI Text, driven by the required TimeCounter and pulsed by the
 * required ScaleTween. Initialize wires the tick and done handlers and records whether the counter
 * initialised, and Show and Hide do nothing until that has succeeded. Each tick formats the
 * remaining time in a long or a short style. When the timer is done, the text switches to a
 * localized ending message and the scale starts pulsing between BigScale and SmallScale.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TimeCounter))]
[RequireComponent(typeof(ScaleTween))]
public class ShopTimer : MonoBehaviour
{
  private ScaleTween _tween;
  private TimeCounter _timer;
  private Text _text;
  private bool _isShortMode;
  private bool _timerDone;

  public bool IsInit { get; private set; }

  public float BigScale = 1.1f;
  public float SmallScale = 1f;
  public float ShrinkEnlargeTime = 0.5f;
  public Easing.EaseType ShrinkEnlargeEase = Easing.EaseType.InOutQuad;

  private bool _timerHourDisplayAB;

  protected void Awake()
  {
    _timer = GetComponent<TimeCounter>();
    _text = GetComponent<Text>();
    _tween = GetComponent<ScaleTween>();
    _text.text = string.Empty;
    _text.enabled = false;

    I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
  }

  private void Start()
  {
    _timerHourDisplayAB = LoginResponseContainer.LoginResponse.Variables.navigation_btn_timer_hour_display;
  }

  private void LocalizationManagerOnLocalizeEvent()
  {
    // After a language change, rerunning TimerDone refreshes the ending string and also restarts
    // the pulse.
    if (_timerDone)
    {
      TimerDone();
    }
  }

  public void Initialize(float saleTimeSeconds, bool shortMode = false)
  {
    _timer.OnTimerTick += SetText;
    _timer.OnTimerDone += TimerDone;
    _isShortMode = shortMode;
    IsInit = _timer.Init(saleTimeSeconds, 0f);
  }

  private void TimerDone()
  {
    _timer.OnTimerTick -= SetText;
    // Setting this flag makes any tick that still arrives leave the ending text untouched.
    _timerDone = true;

    if (_isShortMode)
    {
      _text.text = PirateKingStrings.Shop.EndingMark;
    }
    else
    {
      _text.text = PirateKingStrings.Shop.SaleEnding;
    }

    OnShrinkComplete();
  }

  private void SetText(System.TimeSpan time)
  {
    if (_timerDone)
    {
      return;
    }

    var text = string.Empty;
    if (!_isShortMode)
    {
      if (time.Days > 0)
      {
        // For example, 1 day 2h 3m 4s in long mode shows the SaleEnds label followed by 1d
        // 02:03:04.
        text = string.Format("{0}: {1}d {2:D2}:{3:D2}:{4:D2}", PirateKingStrings.Shop.SaleEnds, System.Math.Floor(time.TotalDays), time.Hours, time.Minutes, time.Seconds);
      }
      else
      {
        text = string.Format("{0}: {1:D2}:{2:D2}:{3:D2}", PirateKingStrings.Shop.SaleEnds, time.Hours, time.Minutes, time.Seconds);
      }
    }
    else
    {
      if (time.Days > 0)
      {
        if (_timerHourDisplayAB)
        {
          // This variant folds days into hours, so 1 day 2h 3m 4s shows as 26:03:04, while the
          // other branch shows 1d 02h.
          text = string.Format("{0}:{1:D2}:{2:D2}", System.Math.Floor(time.TotalDays) * 24 + time.Hours, time.Minutes, time.Seconds);
        }
        else
        {
          text = string.Format("{0}d {1:D2}h", System.Math.Floor(time.TotalDays), time.Hours);
        }
      }
      else if (time.Hours > 0)
      {
        text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
      }
      else if (time.Minutes > 0)
      {
        text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
      }
      else
      {
        // Under a minute, only seconds show, for example 07s.
        text = string.Format("{0:D2}s", time.Seconds);
      }
    }

    _text.text = text;
  }

  private void OnEnlargeComplete()
  {
    // This handler and OnShrinkComplete hand off to each other, so once started the pulse never
    // stops on its own.
    _tween.OnTweenComplete = OnShrinkComplete;
    _tween.Play(Vector3.one * SmallScale, ShrinkEnlargeTime, ShrinkEnlargeEase, 0, true);
  }

  private void OnShrinkComplete()
  {
    _tween.OnTweenComplete = OnEnlargeComplete;
    _tween.Play(Vector3.one * BigScale, ShrinkEnlargeTime, ShrinkEnlargeEase, 0, true);
  }

  public void Show()
  {
    if (!IsInit)
    {
      return;
    }

    _text.enabled = true;
    _timer.Run();
  }

  public void Hide()
  {
    if (!IsInit)
    {
      return;
    }

    _text.enabled = false;
    _timer.Pause();
  }

  protected void OnDestroy()
  {
    I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
  }
}
