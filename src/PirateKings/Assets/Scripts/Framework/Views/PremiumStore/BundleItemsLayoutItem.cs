/*
 * One bundle slot, showing the sprite and the amount text it is given by BundleItemsLayout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore
{
    public class BundleItemsLayoutItem : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        
        [SerializeField]
        private TextMeshProUGUI _amountText;

        public void SetData(Sprite sprite, string amountText)
        {
            _image.sprite = sprite;
            _amountText.text = amountText;
        }
    }
}
