/*
 * Reflects whether new gifts exist through an animator bool, which persists until it is set again,
 * and forwards indicator taps as the Clicked event.
 */
using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views.Gifting
{
    public class GiftingIndicatorView : View
    {
        public event Action Clicked;
        [SerializeField]
        private Animator _indicatorAnimator;
        private const string HAS_NEW_GIFTS_PARAMETR_NAME = "has_new_gifts";

        public void SetHasNewGifts(bool hasNewGifts) {
            _indicatorAnimator.SetBool(HAS_NEW_GIFTS_PARAMETR_NAME, hasNewGifts);
        }

        public void HandleIndicatorClicked() {
            Clicked.SafeInvoke();
        }
    }
}
