/*
 * Counts down to a stored end time and, while subscribed to the coroutine service's per-second
 * tick, rewrites a text label with the remaining time.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Helpers;
using TMPro;
using UnityEngine;

public class StopWatch : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private bool _showZeros;

    private DateTime _endTime;

    public int RemainingSeconds
    {
        get
        {
            // Truncates toward zero and goes negative once the end time has passed.
            return (int)(_endTime - DateTime.Now).TotalSeconds;
        }
    }

    public event Action End;

    public void StartTimer(int remainingSeconds)
    {
        SetRemainingSeconds(remainingSeconds);
        // Unsubscribing first keeps a single tick subscription when the timer is restarted.
        UnsubscribeFromTimeEvent();
        SubscribeToTimeEvent();
    }

    public void Stop()
    {
        // Setting the end to now makes RemainingSeconds read zero; the label is not redrawn.
        _endTime = DateTime.Now;
        UnsubscribeFromTimeEvent();
    }

    private void OnSecondPassed()
    {
        SetReminingTimeText();
    }

    #region Logic

    public void SetRemainingSeconds(int remainingSeconds)
    {
        _endTime = DateTime.Now.AddSeconds(remainingSeconds);

        SetReminingTimeText();
    }

    #endregion

    #region TextLogic

    private void SetReminingTimeText()
    {
        if (_text == null)
        {
            return;
        }

        // While time is up and zeros are hidden, each tick clears the text and raises End again,
        // since the tick subscription stays in place.
        if (RemainingSeconds <= 0 && !_showZeros)
        {
            _text.text = string.Empty;
            End.SafeInvoke();
            return;
        }

        _text.text = TimersTimeDefaultFormatHelper.GetFormatedTime(RemainingSeconds);
    }

    #endregion

    #region events

    private void SubscribeToTimeEvent()
    {
        JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
        JellyServiceLocator.CoroutineService.EachSecond += OnSecondPassed;
    }

    private void UnsubscribeFromTimeEvent()
    {
        JellyServiceLocator.CoroutineService.EachSecond -= OnSecondPassed;
    }

    private void OnDisable()
    {
        UnsubscribeFromTimeEvent();
    }

    private void OnEnable()
    {
        SubscribeToTimeEvent();
    }

    #endregion
}
