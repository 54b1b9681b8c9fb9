/*
 * Plays the configured AudioManager sound effect each time the Unity event system delivers a
 * pointer click to this object. It does this through the IPointerClickHandler interface.
 */
using UnityEngine.EventSystems;
using MideRel.Extensions;

using UnityEngine;
using PirateKings.Framework.DataTypes;

namespace PirateKings.FX
{
    public class PlaySoundFxOnPointerClick : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private AudioManager.SoundFXType _soundFxType;

        public void OnPointerClick(PointerEventData eventData)
        {
            AudioManager.Instance.PlayFX(_soundFxType);
        }
    }

}
