/*
 * Claims the end-of-tutorial reward from the server, then plays the spins wheel animation and
 * fills the spin bar with the new spin count. ClaimTutorialRequest wraps the server callback in a
 * promise that resolves to the returned spin count. PlaySpinsBottleEffect runs a coroutine that
 * resolves its promise when the animation ends. A failure logs the error, writes a Crashlytics
 * custom log and fails the command. Success reports the gift as claimed, shows queued popups and
 * releases the command.
 */
using System;
using System.Collections;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using RSG;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Tutorial
{
	public class ClaimEndTutorialRewardCommand : Command
	{
		[Inject] public ICoroutineService CoroutineService { get; set; }
		[Inject] public CKMClient CkmClient { get; set; }
		[Inject] public IPopupManager PopupManager { get; set; }
		[Inject] public IPirateKingsGameplayEventBus GameplayEvents { get; set; }
		
		public ClaimEndTutorialRewardCommand() {}
		
		public override void Execute()
		{
			ClaimTutorialRequest()
				.Catch(e => DoneFail(e, "Tutorial end request failed"))
				.Then(spinsAmount => PlaySpinsBottleEffect(spinsAmount))
				.Catch(e => DoneFail(e, "Tutorial end animation failed"))
				.Done(DoneSuccess);
		}
		
		private void DoneFail(Exception e, string logMessage)
		{
            Debugger.Log(e.Message, Debugger.LogLevelType.Error);
			CrashlyticsCustomLogsManager.LogFail(CrashlyticsCustomExceptionType.TutorialEnd, logMessage, e.Message);
			Fail();
		}
		
		private void DoneSuccess()
		{
			GameplayEvents.ReportTutorialGiftClaimed();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
			Release();
		}
		
		private IPromise<int> ClaimTutorialRequest()
		{
			Promise<int> promise = new Promise<int>();

			CkmClient.ClaimTutorial(response =>
			{
				// A null or invalid response rejects the promise, so spins are never read from it.
				if (response == null || !response.IsValid)
				{
					promise.Reject(new Exception("Failed to claim tutorial end prize on server"));
					return;
				}

				// Clears WheelTutorial on the cached login response before resolving, so later
				// steps no longer see it.
				LoginResponseContainer.LoginResponse.WheelTutorial = null;
				// Resolves with the spin count from the returned player state, cast to int.
				promise.Resolve((int)response.PlayerState.Spins);
			});

			return promise;
		}

		private IPromise PlaySpinsBottleEffect(int spinsAmount)
		{
			Promise promise = new Promise();
			CoroutineService.StartCoroutine(SpinsBottleEffectCoroutine(spinsAmount, promise));
			return promise;
		}
		
		IEnumerator SpinsBottleEffectCoroutine(int currentSpinsAmount, Promise completionPromise)
		{
            PopupManager.RequestPopupClose(PopupNamesType.TutorialEnd);
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins, false, 0, 1);
            JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.ShowWheelAnimation(WheelAnimationType.Spins);

			// Polls once per frame until the spins wheel animation stops playing.
			while (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying(WheelAnimationType.Spins))
			{
				yield return null;
			}

			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill, false, 0, 1);
			// The bar is set to the spin count taken from the server response.
			JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(currentSpinsAmount);

			completionPromise.Resolve();
		}
	}
}
