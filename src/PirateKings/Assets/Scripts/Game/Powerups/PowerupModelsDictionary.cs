/*
 * Pairs a powerup type with its GameObject model as a serializable entry that can be edited in the
 * Unity inspector.
 */
using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Game.Powerups
{
    [Serializable]
    public class PowerupTypeToModel
    {
        [SerializeField]
        public PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.PowerupType Type;
        [SerializeField]
        public GameObject Model;
    }
}
