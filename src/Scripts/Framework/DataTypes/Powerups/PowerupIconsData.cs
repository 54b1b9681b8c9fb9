/*
 * Maps each powerup type to its icon sprite, built from an array of serialized type and sprite
 * pairs, and looks icons up by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups{
    public class PowerupIconsData
    {
        private readonly IDictionary<PowerupType, Sprite> _powerupTypeToSprite;

        public PowerupIconsData(PowerUpTypeToSprite[] sprites)
        {
            _powerupTypeToSprite = new Dictionary<PowerupType, Sprite>();
            foreach (var spriteInfo in sprites)
            {
                // When types repeat, the first pair in the array wins and later pairs are ignored.
                if (!_powerupTypeToSprite.ContainsKey(spriteInfo.Type))
                {
                    _powerupTypeToSprite.Add(spriteInfo.Type, spriteInfo.PowerupIcon);
                }
            }
        }

        public Sprite this[PowerupType type]
        {
            get
            {
                // Throws KeyNotFoundException for a type with no configured sprite.
                return _powerupTypeToSprite[type];
            }
        }

    }

    /// <summary>
    /// Serializable so arrays of these pairs can be set in Unity inspector fields.
    /// </summary>
    [Serializable]
    public class PowerUpTypeToSprite
    {
        [SerializeField]
        public PowerupType Type;

        [SerializeField]
        public Sprite PowerupIcon;
    }
}
