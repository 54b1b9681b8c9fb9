/*
 * Shuts the application down. It locks all input, hides the popup background, logs the end of the
 * analytics session, then waits one second through the coroutine service before calling
 * Application.Quit.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Input;
using strange.extensions.command.impl;
using UnityEngine;

namespace PirateKings.Framework.Commands.Popups
{
    public class CloseApplicationCommand : Command
    {
		[Inject] public ICoroutineService CoroutineService { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }

        private InputLockObject _lock;
		
		public CloseApplicationCommand() {}

		public override void Execute()
		{
            _lock = InputManager.LockInput(new InputLockRequest(InputMode.None, "ExitAppLock", "Lock input before app close", true));
            PopupManager.HideBackground();
			AnalyticsManager.LogEndSession();
            // Quit is deferred by one second, and input stays locked during that wait.
            CoroutineService.WaitFor(ExitGame, 1f);
		}

		private void ExitGame()
		{
            Debugger.Log("Quit Application", Debugger.LogLevelType.Log);
            Application.Quit();
		}
    }
}
