/*
 * Sets up a self-contained powerup store context. Store and item views get mediators, the
 * buy-button signal runs FakeBuyPowerupCommand, and input is served by an ILegacyInputManager
 * whose methods do nothing. The command binder is swapped for SignalCommandBinder before mapping,
 * so signals can trigger commands.
 */
using System;
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Views;
using PirateKings.Input;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using UnityEngine;

namespace PirateKings.Framework
{
    public class PowerupContext : BaseMvcsContext
    {
        public PowerupContext(MonoBehaviour view) : base(view, true)
        {
        }

        /// <summary>
        /// Overrides the lowercase mapBindings hook directly. Services are bound first, then
        /// mediators, signals and commands.
        /// </summary>
        protected override void mapBindings()
        {
            BindServices();
            BindViewToMediators();
            BindSignals();
            BindSignalsToCommands();
        }

        private void BindServices()
        {
            // EmptyPopupData and PopupClosedSignal are bound as singletons, so every injection in
            // this context shares one instance of each.
            injectionBinder.Bind<DataTypes.EmptyPopupData>().ToSingleton();
            injectionBinder.Bind<PopupClosedSignal>().ToSingleton();
            
            // The binding is not CrossContext, so only this context receives
            // FakeLegacyInputManager.
            injectionBinder.Bind<ILegacyInputManager>().To<FakeLegacyInputManager>().ToSingleton();
        }

        private void BindViewToMediators()
        {
            mediationBinder.Bind<PowerupStoreView>().To<Framework.Mediators.PowerupStoreMediator>();
            mediationBinder.Bind<PowerupStoreItemView>().To<Assets.Scripts.Framework.Mediators.Powerups.PowerupStoreItemMediator>();
        }
        
        private void BindSignals()
        {
            injectionBinder.Bind<BuyPowerupButtonClickSignal>().ToSingleton();
        }

        private void BindSignalsToCommands()
        {
            // A click on the buy button runs FakeBuyPowerupCommand in this context.
            commandBinder.Bind<BuyPowerupButtonClickSignal>().To<FakeBuyPowerupCommand>();
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            // The default command binder is removed so the SignalCommandBinder can take its place.
            base.injectionBinder.Unbind<ICommandBinder>();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>();
        }
    }
    
    /// <summary>
    /// Satisfies ILegacyInputManager with no behavior. The class never raises its events, and
    /// CurrentInputMode keeps its default value because nothing assigns it.
    /// </summary>
    class FakeLegacyInputManager : ILegacyInputManager
    {
        public event Action<SwipeDirection, float, float> OnSwipe;
        public event Action<InputMode> OnInputChange;
        public event Action<bool> OnModalChange;
        public InputMode CurrentInputMode { get; private set; }
        
        public bool Enabled { get; set; }
        
        public InputLockObject LockInput(InputLockRequest inputLockRequest)
        {
            // Returns null instead of a lock object, so callers must tolerate a null lock.
            // UnlockInput ignores whatever it is given.
            return null;
        }

        public void UnlockInput(InputLockObject inputLockObject)
        {
        }

        public void PrintInputLock()
        {
        }

        public void SetModal(bool isUguiModal, params GameObject[] modal)
        {
        }

        public void SetModal(params GameObject[] modal)
        {
        }

        public void ClearModal()
        {
        }

        public void SetRecursiveModal(params GameObject[] target)
        {
        }

        public void AddToModal(GameObject newObject, bool isUguiModal = false)
        {
        }

        public void RemoveFromModals(GameObject newObject, bool isUguiModal = false)
        {
        }
    }
}
