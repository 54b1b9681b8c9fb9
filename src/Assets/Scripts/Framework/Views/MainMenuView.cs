/*
 * Relays side-menu state changes from a serialized MainMenuController through its own
 * SideMenuStateChanged event, so listeners subscribe to this view instead of to the controller.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views {
    public class MainMenuView : View {
        #region Unity Messages

        private void Awake() {
            // Removing the handler before adding it keeps a single subscription on the controller.
            _mainMenuController.SideMenuStateChanged -= OnSideMenuStateChanged;
            _mainMenuController.SideMenuStateChanged += OnSideMenuStateChanged;
        }

        #endregion
        
        #region Event Handlers

        private void OnSideMenuStateChanged(MainMenuState state) {
            SideMenuStateChanged.SafeInvoke(state);
        }

        #endregion
        
        #region Events

        public event Action<MainMenuState> SideMenuStateChanged;

        #endregion

        #region Editor Members

        [SerializeField] private MainMenuController _mainMenuController;

        #endregion
    }
}
