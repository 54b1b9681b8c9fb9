/*
 * Contract for the auto-spin feature. SetupController takes the LoginResponse, and
 * SetupCompleteEvent announces that setup is done. StartAutoSpin and StopAutoSpin pair with the
 * OnStart and OnStop events. The timing, island-level and tutorial members expose the feature's
 * settings.
 */
using System;

namespace PirateKings.Game.AutoSpin
{
    public interface IAutoSpinController
    {
        event Action SetupCompleteEvent;

        event Action OnStart;

        event Action OnStop;

		bool AutoSpinFeatureFlagEnabled { get; }

		bool IsZeroSpinContinue { get; }

		float PreIgnitionTimeSecs { get; }

		float IgnitionTimeSecs { get; }

		float FullIgnitionTimeSecs { get; }

		int AutospinMinIsland { get; }

		bool HasShownTutorialPopup { get; set; }

        bool IsShowTutorialPopupFlag { get; }

		bool IsAutoSpinActiveUserCtrl { get; set; }

        bool IsAutoSpinActive { get; }

        bool IsAutoSpinRunning { get; }

        bool IsMinIslandLevelAchieved { get; }

        int TotalAutoSpinUsed { get; set; }

        void SetupController(LoginResponse loginResponse);

        void StartAutoSpin();

        /// <summary>
        /// isStoppedByUser tells a stop made by the user apart from one made by the game.
        /// </summary>
        void StopAutoSpin(bool isStoppedByUser);

        void ShowAutoSpinTutorialPopup(bool isLocked, Action onClose = null);
	}
}
