/*
 * Reads the auto-spin settings from the login response and keeps track of whether auto-spin may
 * run and whether a run is in progress. SetupController has to run first. It stores the user key
 * that the saved per-user settings are read and written under, copies the timing and island-level
 * thresholds, and subscribes to island changes so the level check stays current. IsAutoSpinActive
 * combines the feature flags, the user's saved toggle, the tutorial state and the island level.
 * StartAutoSpin and StopAutoSpin change the running flag, which moves a run id, resets the spin
 * counter and sets the screen sleep mode, and then they report analytics and raise events.
 */
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using System;

namespace PirateKings.Game.AutoSpin
{
    public class AutoSpinController : IAutoSpinController
    {
        /// <summary>
        /// Set at setup and on each island change, and compared against AutospinMinIsland.
        /// </summary>
        private int _currentIslandLevel;
        /// <summary>
        /// Reset to 0 at setup and raised by one at each start, so the first run reports 1. The
        /// start and end analytics both send it, so the two events of one run carry the same id.
        /// </summary>
        private int _autoSpinId;
        private bool _isAutoSpinRunning;
        /// <summary>
        /// Every SaveManager read and write of the per-user tutorial and toggle settings uses this
        /// key.
        /// </summary>
        private string _userSecretKey;

        public event Action SetupCompleteEvent;
        public event Action OnStart;
        public event Action OnStop;

        public bool AutoSpinFeatureFlagEnabled => IsAutoSpinFeatureEnabled(LoginResponseContainer.LoginResponse);
        public bool IsZeroSpinContinue { get; private set; }
        public float PreIgnitionTimeSecs { get; private set; }
        public float IgnitionTimeSecs { get; private set; }
        public float FullIgnitionTimeSecs { get; private set; }
        public int AutospinMinIsland { get; private set; }
        /// <summary>
        /// Callers raise this during a run. It is reset to 0 on each start and sent with the end
        /// report.
        /// </summary>
        public int TotalAutoSpinUsed { get; set; }
        public bool IsShowTutorialPopupFlag { get; private set; }

        /// <summary>
        /// With a minimum of 5, level 4 gives false and level 5 gives true.
        /// </summary>
        public bool IsMinIslandLevelAchieved => _currentIslandLevel >= AutospinMinIsland;
        public bool HasShownTutorialPopup
        {
            get { return SaveManager.GetShowAutoSpinTutorialPopup(_userSecretKey); }
            set
            {
                SaveManager.SetShowAutoSpinTutorialPopup(_userSecretKey, value);
            }
        }

        public bool IsAutoSpinActiveUserCtrl
        {
            get { return SaveManager.GetAutoSpinActiveUserCtrl(_userSecretKey); }
            set
            {
                SaveManager.SetAutoSpinActiveUserCtrl(_userSecretKey, value);
            }
        }

        /// <summary>
        /// All four conditions must hold at once, and each read re-checks the tutorial state and
        /// the saved toggle.
        /// </summary>
        public bool IsAutoSpinActive => AutoSpinFeatureFlagEnabled && IsAutoSpinActiveUserCtrl && !TutorialManager.Instance.InTutorial && IsMinIslandLevelAchieved;

        public bool IsAutoSpinRunning
        {
            // Reports false once any activity condition fails, for example when a tutorial starts,
            // even though StopAutoSpin was never called.
            get { return _isAutoSpinRunning && IsAutoSpinActive; }
            private set
            {
                _isAutoSpinRunning = value;
                // Setting true while a run is already going still bumps the id and clears the
                // counter.
                if (_isAutoSpinRunning)
                {
                    _autoSpinId++;
                    TotalAutoSpinUsed = 0;
                    UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
                }
                else
                {
                    UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
                }
            }
        }

        public void SetupController(LoginResponse loginResponse)
        {
            var ckmClient = MideRel.JellyServiceLocator.CkmClient;
            // Removing the handler before adding it keeps exactly one subscription if setup runs
            // more than once.
            ckmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
            ckmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;

            _autoSpinId = 0;
            _userSecretKey = loginResponse.Key;
            IsShowTutorialPopupFlag = loginResponse.Variables.autospin_show_tutorial_popup;
            IsZeroSpinContinue = loginResponse.Variables.autospin_auto_continue;
            // Converts milliseconds to seconds, so 1500 becomes 1.5.
            PreIgnitionTimeSecs = loginResponse.Variables.autospin_pre_ignition_time_ms / 1000f;
            IgnitionTimeSecs = loginResponse.Variables.autospin_ignition_time_ms / 1000f; 
            AutospinMinIsland = loginResponse.Variables.autospin_min_island;
            _currentIslandLevel = loginResponse.Island.Level;

            // For example, 1.5 plus 2 gives 3.5 seconds.
            FullIgnitionTimeSecs = PreIgnitionTimeSecs + IgnitionTimeSecs;
            // The getter reads the saved toggle itself. This keeps a saved true only when the
            // flags, the tutorial state and the island level also allow it; otherwise it saves
            // false.
            IsAutoSpinActiveUserCtrl = IsAutoSpinActive;
            SpinSettingAtLoginTracelog(IsAutoSpinActive);
            // Raised after every value is assigned, so listeners see the final settings.
            SetupCompleteEvent.SafeInvoke();
            LogVariableData(loginResponse);
        }

        private void SpinSettingAtLoginTracelog(bool status)
        {
            var message = string.Format("Auto Spin Setting At Login: {0}", status);
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
        }

        public bool IsAutoSpinFeatureEnabled(LoginResponse loginResponse)
        {
            var osFeatureEnabled = OsDetector.OsDetector.IsFeatureEnabledForCurrentPlatform(
                loginResponse.Variables.autospin_featureflag_android,
                loginResponse.Variables.autospin_featureflag_ios,
                loginResponse.Variables.autospin_featureflag_web);
            // Both the global switch and the flag for the current platform are required.
            return loginResponse.Variables.auto_spin_enabled && osFeatureEnabled;
        }

        private void LogVariableData(LoginResponse loginResponse)
        {
            Debugger.Log("autospin_show_tutorial_popup: " + loginResponse.Variables.autospin_show_tutorial_popup);
            Debugger.Log("auto_spin_enabled: " + loginResponse.Variables.auto_spin_enabled);
            Debugger.Log("autospin_auto_continue: " + loginResponse.Variables.autospin_auto_continue);
            Debugger.Log("autospin_pre_ignition_time_ms: " + loginResponse.Variables.autospin_pre_ignition_time_ms);
            Debugger.Log("autospin_ignition_time_ms: " + loginResponse.Variables.autospin_ignition_time_ms);
            Debugger.Log("autospin_min_island: " + loginResponse.Variables.autospin_min_island);
        }

        public void StartAutoSpin()
        {
            IsAutoSpinRunning = true;
            ReportAutoSpinStart();
            OnStart.SafeInvoke();
        }

        public void StopAutoSpin(bool isStoppedByUser)
        {
            IsAutoSpinRunning = false;
            ReportAutoSpinEnd(isStoppedByUser);
            OnStop.SafeInvoke();
        }

        private void OnPlayerIslandChanged(PlayerIsland playerIsland)
        {
            _currentIslandLevel = playerIsland.Level;
        }

        public void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null)
        {
            var unlockLevelText = string.Format(PirateKingStrings.SimpleTextPopup.UnlockLevelFormat, AutospinMinIsland);
            // Rounds up for display, so 3.5 seconds shows as 4.
            var ignitionTimeSecs = UnityEngine.Mathf.CeilToInt(FullIgnitionTimeSecs);
            var popupData = new AutoSpinTutorialPopupData(isLocked, unlockLevelText, ignitionTimeSecs, onClose);
            MideRel.JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.AutoSpinTutorial, popupData);
        }

        private void ReportAutoSpinStart()
        {
            AnalyticsManager.LogAutoSpinStart(_autoSpinId);
        }

        private void ReportAutoSpinEnd(bool isStoppedByUser)
        {
            // Runs after the running flag is set false. The counter is cleared only on start, so
            // it still holds this run's count.
            AnalyticsManager.LogAutoSpinEnd(_autoSpinId, TotalAutoSpinUsed, isStoppedByUser);
        }
    }
}
