/*
 * Unity component for one bundle slot that shows the icon object for an item's resource type and
 * writes the formatted amount with a leading plus sign. ConfigureItem first switches every icon
 * off, so at most one icon stays visible after reconfiguring.
 */
using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.DataTypes.Store;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class StoreBundleLayoutItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _spinsBottleObject;

        [SerializeField]
        private GameObject _shieldGameObject;

        [SerializeField]
        private GameObject _dailyCoinGameObject;
        
        [SerializeField]
        private GameObject _cashSackGameObject;

        [SerializeField]
        private TextMeshProUGUI _purchasedAmountText;

        public void TurnAllItemsOff()
        {
            _spinsBottleObject.SetActive(false);
            _shieldGameObject.SetActive(false);
            _dailyCoinGameObject.SetActive(false);
            _cashSackGameObject.SetActive(false);
        }
        
        public void ConfigureItem(BundleItem parameter)
        {
            TurnAllItemsOff();
            // A resource type outside these four cases leaves all icons hidden, while the amount
            // text is still set.
            switch (parameter.Valuable)
            {
                case PlayerResourceType.Cash:
                    _cashSackGameObject.SetActive(true);
                    break;
                case PlayerResourceType.Spins:
                    _spinsBottleObject.SetActive(true);
                    break;
                case PlayerResourceType.Shield:
                    _shieldGameObject.SetActive(true);
                    break;
                case PlayerResourceType.SlotMachineCoin:
                    _dailyCoinGameObject.SetActive(true);
                    break;
            }

            // The text is a plus sign followed by BundleItem's type-specific formatting of the
            // amount.
            _purchasedAmountText.text = $"+{parameter.GetFormatedAmount()}";
        }
    }
}
