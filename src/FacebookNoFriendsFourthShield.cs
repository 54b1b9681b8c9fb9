/*
 * Shows the invite spin bonus from GameManager once on Start and passes invite button clicks on to
 * whatever subscribes to InviteButtonClicked.
 */
using System;
using MideRel.Extensions;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook.FourthShield
{
    public class FacebookNoFriendsFourthShield : MonoBehaviour
    {
        public event Action InviteButtonClicked;

        [SerializeField]
        private TextMeshProUGUI _spinAmount;
        
        private void Start()
        {
            _spinAmount.text = JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted;
        }

        public void InviteButtonClick()
        {
            // SafeInvoke comes from MideRel.Extensions, and the button's click handler is expected
            // to call this method.
            InviteButtonClicked.SafeInvoke();
        }
    }
}
