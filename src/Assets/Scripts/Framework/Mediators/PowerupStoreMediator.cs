/*
 * Mediates the power-up store popup. Each time it is enabled, it logs a trace entry, takes a
 * UI-only input lock, listens for the view's close click, gives the view the power-up manager's
 * list and plays the store-open sound. Closing through the button or the base class's close
 * request logs a store-close event and closes the view. Disabling drops the close handler, and
 * Remove releases the lock.
 */
namespace PirateKings.Framework.Mediators
{
    using DataTypes;
    using Input;
    using PopupData = DataTypes.PopupData;
    using MideRel;
    using strange.extensions.mediation.impl;
    using Views;

    public class PowerupStoreMediator : BasePopupMediator<EmptyPopupData>
    {
        private InputLockObject _inputLock;

        [Inject]
        public PowerupStoreView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        protected override void ClosePopupRequested()
        {
            this.OnViewCloseClicked();
        }

        protected override void Remove()
        {
            this.InputManager.UnlockInput(this._inputLock);
        }

        public override void OnEnabled()
        {
            base.OnEnabled();

            JellyServiceLocator.TraceLogManager.WriteEntry("Power Up Store Opened", "Main");

            // Only the latest lock is stored, so any earlier one is released first to keep
            // repeated enables from leaving locks behind.
            if (this._inputLock != null)
            {
                this.InputManager.UnlockInput(this._inputLock);
            }

            this._inputLock = this.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Powerup Store", "Powerup Store Show", false));
            // This has no matching removal here and relies on OnDisabled for it, which keeps one
            // subscription per enable and disable pair.
            this.View.CloseClicked += this.OnViewCloseClicked;
            this.View.SetPowerups(JellyServiceLocator.PowerupManager.Powerups);
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PowerUpStoreOpen, false, 0.1f, 1f);
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            this.View.CloseClicked -= this.OnViewCloseClicked;
        }

        private void OnViewCloseClicked()
        {
            AnalyticsManager.LogPowerUpStoreClose();
            this.CloseView(this.View);
        }
    }
}
