/*
 * Plays the configured AudioManager sound effect every time this object becomes enabled, including
 * its first activation.
 */
using MideRel.Extensions;

using UnityEngine;
using PirateKings.Framework.DataTypes;

namespace PirateKings.FX
{
    public class PlaySoundFxOnEnable : MonoBehaviour
    {
        [SerializeField]
        private AudioManager.SoundFXType _soundFXType;

        private void OnEnable()
        {
            AudioManager.Instance.PlayFX(_soundFXType);
        }
    }

}
