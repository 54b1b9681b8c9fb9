/*
 * Exposes the PirateAvatarReceivedSequenceManager that RequireComponent places on the same
 * GameObject, so code holding this view can reach that manager through it.
 */
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using PirateKings.Managers;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators {
    [RequireComponent(typeof(PirateAvatarReceivedSequenceManager))]
    public class MyPirateAvatarsView : View {
        #region Properties

        public PirateAvatarReceivedSequenceManager AvatarReceiveSequenceManager {
            get {
                // Looked up on first access and then cached; Unity's overloaded null check also
                // makes it look the component up again if the cached one was destroyed.
                if (_avatarReceivedSequenceManager == null) {
                    _avatarReceivedSequenceManager = GetComponent<PirateAvatarReceivedSequenceManager>();
                }
                return _avatarReceivedSequenceManager;
            }
        }

        #endregion

        #region Members

        private PirateAvatarReceivedSequenceManager _avatarReceivedSequenceManager;

        #endregion
    }
}
