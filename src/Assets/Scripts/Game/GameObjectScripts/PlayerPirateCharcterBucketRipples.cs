/*
 * Drives the particle system on this object as water ripples around the player's bucket, reacting
 * to gameplay bus events. Start caches the emission module, subscribes, and turns ripples on. Some
 * camera transitions stop and clear the particles, and the end of any transition or an avatar
 * change restarts them. Each restart runs a coroutine that bursts at a high rate, then drops to
 * the idle rate after a short delay.
 */
using UnityEngine;
using System;
using System.Collections;
using MideRel;
using static TransitionManager;
using static MideRel.Utils.JBMonoHelper;

public class PlayerPirateCharcterBucketRipples : MonoBehaviour
{
    private const float EMISSION_RATE_DEFAULT = 0.25f;
    private const float EMISSION_RATE_ON_TRANSITION = 5f;
    private const float START_LIFE_TIME_DEFAULT = 5;
    private const float START_LIFE_TIME_ON_TRANSITION = 10;
    private const float CHANGE_EMISSION_ON_TRANSITION_DELY = 0.25f;

    /// <summary>
    /// Taken from this object in Start, so every handler needs Start to have run first.
    /// </summary>
    private ParticleSystem _ripples;
    private ParticleSystem.EmissionModule _ripplesEmmiEmissionModule;

    protected void Start()
    {
        _ripples = GetComponent<ParticleSystem>();
        _ripplesEmmiEmissionModule = _ripples.emission;
        SubscribeOnMainCameraEvents();
        TurnOnRipples();
    }

    private void SubscribeOnMainCameraEvents()
    {
        // Removing before adding keeps a handler from being added twice if this runs again.
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;
        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;
        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange -= CurrentPlayerAvatarBeginChange;
        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange += CurrentPlayerAvatarBeginChange;
    }

    private void OnCameraTransitionStart(TransitionState from, TransitionState to)
    {        
        // Ripples stop only for island to wheel, wheel to island, or slot machine to wheel; any
        // other transition leaves them running.
        var isWheelToIsland = from.Equals(TransitionState.MyIslandView) && to.Equals(TransitionState.Wheel);
        var isIslandToWheel = from.Equals(TransitionState.Wheel) && to.Equals(TransitionState.MyIslandView);
        var isSlotMachineToWheel = from.Equals(TransitionState.SlotMachine) && to.Equals(TransitionState.Wheel);
        if (!isWheelToIsland && !isIslandToWheel && !isSlotMachineToWheel)
        {
            return;
        }
        TurnOffRipples();
    }

    /// <summary>
    /// The end state is ignored, so any transition end turns ripples back on, including ones whose
    /// start never turned them off.
    /// </summary>
    private void OnCameraTransitionEnd(TransitionState endState)
    {
        TurnOnRipples();
    }

    /// <summary>
    /// Off then on clears old particles and replays the start-up burst for the new avatar.
    /// </summary>
    private void CurrentPlayerAvatarBeginChange()
    {
        TurnOffRipples();
        TurnOnRipples();
    }

    private void TurnOffRipples()
    {
        _ripplesEmmiEmissionModule.enabled = false;
        if (_ripples == null)
        {
            return;
        }
        _ripples.Clear();
    }

    private void TurnOnRipples()
    {
        // activeSelf checks only this object's own flag, so an object inactive through a parent
        // still passes.
        if (!gameObject.activeSelf)
        {
            return;
        }
        _ripplesEmmiEmissionModule.enabled = true;
        HelperGameObject.StartCoroutine(ChangeEmissionOnDelay(CHANGE_EMISSION_ON_TRANSITION_DELY));
    }

    /// <summary>
    /// Rate 5 with lifetime 5 for 0.25 seconds, then rate 0.25 with lifetime 10 from then on.
    /// </summary>
    private IEnumerator ChangeEmissionOnDelay(float delay)
    {
        SetEmissionRate(EMISSION_RATE_ON_TRANSITION);
        _ripples.startLifetime = START_LIFE_TIME_DEFAULT;
        yield return new WaitForSeconds(delay);
        SetEmissionRate(EMISSION_RATE_DEFAULT);
        _ripples.startLifetime = START_LIFE_TIME_ON_TRANSITION;
    }

    private void SetEmissionRate(float emissionRate)
    {
        // The rate curve is a struct copy, so it must be assigned back to take effect.
        var minMaxCurve = _ripplesEmmiEmissionModule.rate;
        minMaxCurve.constantMax = emissionRate;
        _ripplesEmmiEmissionModule.rate = minMaxCurve;
    }

    /// <summary>
    /// Unsubscribes so the bus no longer calls into this destroyed component.
    /// </summary>
    protected void OnDestroy()
    {
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange -= CurrentPlayerAvatarBeginChange;
    }
}
