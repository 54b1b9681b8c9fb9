/*
 * Plays the cash multiplier text effect for an attack. It moves the serialized effect under the FX
 * canvas, activates it and returns the promise from its PlayAttackMultiplierEffect call.
 */
using UnityEngine;
using RSG;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class AttackFxManager : MonoBehaviour
    {
        #region serialzied data members

        [SerializeField] 
        private Transform _fxUiCanvas;
        [SerializeField]
        private CashMultiplierTextEffect _cashMultiplierEffect;
       

        #endregion
        #region public methods


        public IPromise PlayMultipliedAttackEffect(int multiplier)
        {
            // Passing false keeps the effect's local layout relative to the new canvas parent
            // instead of preserving its world position.
            _cashMultiplierEffect.transform.SetParent(_fxUiCanvas, false);
            _cashMultiplierEffect.gameObject.SetActive(true);
            return _cashMultiplierEffect.PlayAttackMultiplierEffect(multiplier);
        }

        #endregion
    }
}
