/*
 * Keeps the auto-spin toggle button in step with the auto-spin controller. Once the controller
 * reports setup complete, the component removes itself if the feature flag is off; otherwise it
 * subscribes to island changes and refreshes the button. The button stays dimmed and
 * non-interactive until the minimum island level is reached. User toggles are logged, stored on
 * the controller and sent to analytics.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.UGUi;
using UnityEngine;

namespace PirateKings.Game.AutoSpin
{
    public class AutoSpinGuiController : MonoBehaviour
    {
        private const float ENABLED_BUTTON_ALPHA = 1f;
        private const float DISABLED_BUTTON_ALPHA = 0.45f;

        [SerializeField]
        private ToggleOnOff _autoSpinToggleButton;

        protected void Awake()
        {
           // Removing the handler before adding it keeps a repeated Awake from subscribing twice.
           JellyServiceLocator.AutoSpinController.SetupCompleteEvent -= AutoSpinControllerOnSetupCompleteEvent;
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent += AutoSpinControllerOnSetupCompleteEvent;
        }

        private void AutoSpinControllerOnSetupCompleteEvent()
        {
            if (!JellyServiceLocator.AutoSpinController.AutoSpinFeatureFlagEnabled)
            {
                // Destroy is deferred, so the subscription and refresh below still run this call,
                // and OnDestroy then removes them.
                Destroy(gameObject);
            }
            var ckmClient = MideRel.JellyServiceLocator.CkmClient;
            ckmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            ckmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;
            UpdateAutoSpinToggleButton();
        }
        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            // Only reaching exactly the minimum island level switches auto-spin on; other level
            // changes just refresh the button.
            if (playerIsland.Level == JellyServiceLocator.AutoSpinController.AutospinMinIsland) {
                JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = true;
            }
            UpdateAutoSpinToggleButton();
        }

        private void UpdateAutoSpinToggleButton()
        {
            var autoSpinController = JellyServiceLocator.AutoSpinController;
            if (!autoSpinController.AutoSpinFeatureFlagEnabled)
            {
                return;
            }
            var isEnabled = autoSpinController.IsMinIslandLevelAchieved;
           
            // For example, a locked feature gives alpha 0.45 and a non-interactive button, while
            // an unlocked one gives alpha 1.
            _autoSpinToggleButton.SetAlpha(isEnabled ? ENABLED_BUTTON_ALPHA : DISABLED_BUTTON_ALPHA);
            _autoSpinToggleButton.SetInteractable(isEnabled);
            _autoSpinToggleButton.SetToggleState(autoSpinController.IsAutoSpinActiveUserCtrl);
        }

        public void ShowAutoSpinInfo()
        {
            var isLocked = !JellyServiceLocator.AutoSpinController.IsMinIslandLevelAchieved;
            JellyServiceLocator.AutoSpinController.ShowAutoSpinTutorialPopup(isLocked);
        }

        public void OnSwitchToggle(bool isActive)
        {
            AutoSpinSettingStatusTracelog(isActive);
            JellyServiceLocator.AutoSpinController.IsAutoSpinActiveUserCtrl = isActive;
            // Analytics receives the inverse of the new toggle state.
            AnalyticsManager.UpdateAutoSpinPrefs(!isActive);
        }

        private void AutoSpinSettingStatusTracelog(bool status)
        {
            var message = string.Format("Auto Spin Setting: {0}", status);
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
        }

        protected void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this is harmless if setup
            // never completed.
            JellyServiceLocator.CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            JellyServiceLocator.AutoSpinController.SetupCompleteEvent -= AutoSpinControllerOnSetupCompleteEvent;
        }
    }
}
