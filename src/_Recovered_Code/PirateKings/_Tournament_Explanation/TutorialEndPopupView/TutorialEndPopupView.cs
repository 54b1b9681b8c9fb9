/*
 * Shows the end-of-tutorial popup. SetView writes the spins amount into its label, and the close
 * button raises ClaimEndTutorialClick instead of closing the popup itself, leaving a listener to
 * handle the claim.
 */
using MideRel.Extensions;
using PirateKings.Framework.Views;
using System;
using TMPro;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    public class TutorialEndPopupView : BasePopupView
    {
        public event Action ClaimEndTutorialClick;

        [SerializeField]
        private TextMeshProUGUI _spinsAmountLabel;
        
        public void SetView(int spinsAmount)
        {
            _spinsAmountLabel.text = spinsAmount.ToString();
        }

        public void OnClosePopupButtonClick()
        {
            ClaimEndTutorialClick.SafeInvoke();
        }
    }
}
