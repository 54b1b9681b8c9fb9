using UnityEngine;
using RSG;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class StealFxManager : MonoBehaviour
    {
        [SerializeField]
        private Transform _fxUiCanvas;
        [SerializeField]
        private CashMultiplierTextEffect _cashMultiplierEffect;

        public IPromise PlayMultipliedStealEffect(int multiplier)
        {
            _cashMultiplierEffect.transform.SetParent(_fxUiCanvas, false);
            _cashMultiplierEffect.gameObject.SetActive(true);
            return _cashMultiplierEffect.PlayStealMultiplierEffect(multiplier);
        }
    }
}
