/*
 * Draws a countdown on a radial fill image and a rotating hand, recalculating both from a
 * wall-clock end time each time CoroutineService's EachSecond event fires. Stop moves the end time
 * to now and unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MideRel;

public class DurationClock : MonoBehaviour
{
    [SerializeField]
    private Image _clockImage;

    [SerializeField]
    private RectTransform _clockHand;

    private DateTime _endTime;

    private int _durationInSeconds;

    public void StartTimer(int remainingSeconds, int durationInSeconds)
    {
        _durationInSeconds = durationInSeconds;

        _endTime = DateTime.Now.AddSeconds(remainingSeconds);

        SetClockImage();

        SubscribeToTimeEvent();
    }

    public void Stop()
    {
        _endTime = DateTime.Now;

        UnsubscribeFromTimeEvent();
    }

    private void OnSeondPassed()
    {
        SetClockImage();
    }

    private void SubscribeToTimeEvent()
    {
        // Removing the handler before adding it keeps a single subscription when StartTimer and
        // OnEnable both subscribe.
        JellyServiceLocator.CoroutineService.EachSecond -= OnSeondPassed;
        JellyServiceLocator.CoroutineService.EachSecond += OnSeondPassed;
    }

    private void UnsubscribeFromTimeEvent()
    {
        JellyServiceLocator.CoroutineService.EachSecond -= OnSeondPassed;
    }

    private void OnDisable()
    {
        UnsubscribeFromTimeEvent();
    }

    private void OnEnable()
    {
        SubscribeToTimeEvent();
    }

    public void SetClockImage()
    {
        if (_clockImage == null)
            return;

        double remainingSeconds = (_endTime - DateTime.Now).TotalSeconds;
        TimeSpan ts = TimeSpan.FromSeconds(remainingSeconds);

        // The factor is the remaining fraction; 30 seconds left out of 120 gives 0.25, so the fill
        // is 0.75 and the hand sits at 90 degrees.
        float factor = (float)ts.TotalSeconds / _durationInSeconds;

        _clockImage.fillAmount = 1 - factor;

        float handAngle = Mathf.Lerp(0, 360, factor);
        _clockHand.rotation = Quaternion.AngleAxis(handAngle, Vector3.forward);
    }
}
