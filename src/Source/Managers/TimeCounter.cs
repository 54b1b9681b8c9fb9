/*
 * Counts down a set number of seconds against real time, so Time.timeScale does not affect it.
 * Init stores the duration and the start time, then pauses the component. Run enables Update,
 * which raises OnTimerTick each time the whole-second remainder changes. When time runs out,
 * Update raises OnTimerDone and pauses itself.
 */
using System;
using UnityEngine;

public class TimeCounter : MonoBehaviour
{
    // ------------------------------------------
    #region Variables
    // ------------------------------------------

    private bool _isInit;
    private float _totalSeconds;
    private float _lastDelta;
    private float _initTime;

    #endregion
    // ------------------------------------------
    #region Events
    // ------------------------------------------

    public event Action OnTimerDone;
    public event Action<TimeSpan> OnTimerTick;

    #endregion
    // ------------------------------------------
    #region Public Methods
    // ------------------------------------------

    public bool Init(float totalSeconds, float startTimeSeconds = 0)
    {
        // A zero or negative duration is rejected and leaves the counter uninitialized, so Run
        // does nothing. startTimeSeconds is read on the realtimeSinceStartup clock; the default of
        // 0 counts from application start.
        if ( totalSeconds <= 0 ) { return false; }
        _isInit = true;
        _totalSeconds = totalSeconds;
        _initTime = startTimeSeconds;
        Pause();
        return true;
    }

    #endregion
    // ------------------------------------------
    #region Private Methods
    // ------------------------------------------

    private void Update()
    {
        // Example: with totalSeconds 60 and a start of 10, the remainder at realtime 25 is 60 - 15
        // = 45.
        float delta = _totalSeconds - (Time.realtimeSinceStartup - _initTime);
        // Once time has run out, the remainder is clamped to 0 and the component is disabled, so
        // OnTimerDone fires once per Run.
        if (delta < 0)
        {
            if (OnTimerDone !=  null && _isInit )
            {
                OnTimerDone();
            }
            delta = 0;
            Pause();
        }

        // Ticks fire when the floored remainder changes, so about once a second. The first Update
        // ticks unless less than a second is left, because _lastDelta starts at 0.
        if (OnTimerTick != null && Mathf.FloorToInt(_lastDelta) != Mathf.FloorToInt(delta))
        {
            TimeSpan ts = TimeSpan.FromSeconds(delta);
            OnTimerTick(ts);
        }

        _lastDelta = delta;
    }

    #endregion
    // ------------------------------------------
    #region Behaviors
    // ------------------------------------------

    public void Pause()
    {
        // Disabling the MonoBehaviour stops Unity from calling Update.
        enabled = false;
    }

    public void Run()
    {
        // Does nothing until Init has succeeded.
        if ( _isInit == false ) { return; }
        enabled = true;
    }

    #endregion
    // ------------------------------------------
    #region Destruction
    // ------------------------------------------

    private void OnDestroy()
    {
        // Drops subscribers so they are not kept alive by the destroyed component.
        OnTimerTick = null;
        OnTimerDone = null;
    }

    #endregion
}
