/*
 * Shows whether a new friend request is waiting by firing one of two animator triggers, and
 * forwards taps on the indicator as the Clicked event.
 */
using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views.FriendsConnector
{
    public class FriendsConnectorIndicatorView : View
    {
        public event Action Clicked;
        [SerializeField]
        private Animator _indicatorAnimator;
        private const string NEW_FRIEND_REQUEST = "NewFriendRequest";
        private const string NO_NEW_FRIEND_REQUEST = "NoFriendRequest";

        public void SetFriendRequestNotification(bool hasNewFriendRequest) {
            // These are triggers rather than a bool, so each call fires once and the Animator's
            // transitions decide the resulting state.
            var stateName = hasNewFriendRequest ? NEW_FRIEND_REQUEST : NO_NEW_FRIEND_REQUEST;
            _indicatorAnimator.SetTrigger(stateName);
        }

        public void HandleIndicatorClicked() {
            Clicked.SafeInvoke();
        }
    }
}
