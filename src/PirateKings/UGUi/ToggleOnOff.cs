using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.UGUi
{
    public class ToggleOnOff : MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggle;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        public void SetToggleState(bool isOn)
        {
            _toggle.isOn = isOn;
        }

        public void SetInteractable(bool isInteractable)
        {
            _toggle.interactable = isInteractable;
        }

        public void SetAlpha(float alpha)
        {
            _canvasGroup.alpha = alpha;
        }
    }
}
