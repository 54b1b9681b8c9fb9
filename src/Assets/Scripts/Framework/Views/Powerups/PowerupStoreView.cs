/*
 * Powerup store popup. It fills its container with one item per timed powerup and closes by
 * playing an animation, reporting the close to the base only when OnCloseAnimationComplete runs.
 */
using System;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Views;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PowerupStoreView : BasePopupView
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Transform _powerupsContainer;

    [SerializeField]
    private PowerupStoreItemView _powerupStoreItemPrefab;

    public void Close()
    {
        // Plays the close animation and sound; the close report waits for
        // OnCloseAnimationComplete.
        _animator.SetBool("IsOpen", false);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PowerUpStoreClose);
    }

    public void OnCloseAnimationComplete()
    {
        ReportCloseClicked();
    }

    public void SetPowerups(List<PowerupBase> powerups)
    {
        // Sorts the caller's list in place by the powerups' own ordering, which sets the order of
        // the items.
        powerups.Sort();
        foreach (var powerup in powerups)
        {
            var timedPowerup = powerup as TimedPowerup;
            // Powerups that are not a TimedPowerup get no item.
            if (timedPowerup != null)
            {
                var item = Instantiate(_powerupStoreItemPrefab);
                item.PowerupType = powerup.Type;
                // Passing false keeps the prefab's local layout instead of its world position.
                item.transform.SetParent(_powerupsContainer, false);
            }
        }
    }
}
