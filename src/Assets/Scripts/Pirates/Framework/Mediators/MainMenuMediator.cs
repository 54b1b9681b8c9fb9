/*
 * Forwards the main menu view's side-menu state changes to two signals, each carrying the state it
 * came from. An opening side menu dispatches the open-start signal, and a closing one dispatches
 * the closed signal.
 */
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Views;
using PirateKings.GUI;
using PirateKings.GUI.MainMenu;

namespace PirateKings.Framework.Mediators
{
    public class MainMenuMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject] public MainMenuView View { get; set; }
        [Inject] public SideMenuOpenStartSignal SideMenuOpenStartSignal { get; set; }
        [Inject] public SideMenuClosedSignal SideMenuClosedSignal { get; set; }

        public MainMenuMediator() { }

        public override void OnRegister()
        {
            base.OnRegister();

            // Removing the handler before adding it means a repeated registration still subscribes
            // it only once.
            View.SideMenuStateChanged -= OnSideMenuStateChanged;
            View.SideMenuStateChanged += OnSideMenuStateChanged;
        }

        private void OnSideMenuStateChanged(MainMenuState state)
        {
            // Any state other than SideMenuOpened or Closed dispatches nothing.
            switch (state)
            {
                case MainMenuState.SideMenuOpened:
                    {
                        SideMenuOpenStartSignal.Dispatch(state);
                        break;
                    }
            
                case MainMenuState.Closed:
                    {
                        SideMenuClosedSignal.Dispatch(state);
                        break;
                    }
            }
        }
    }
}
