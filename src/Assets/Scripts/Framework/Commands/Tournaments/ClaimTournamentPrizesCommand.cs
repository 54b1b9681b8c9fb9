/*
 * Claims a tournament's prizes through one promise chain. It loads the tournament, sends the claim
 * to the server through the client, claims it in the tournament service, moves to the wheel state
 * if needed, plays the prize effect and then erases the tournament. A failed step logs, calls Fail
 * and rethrows. On full success it dispatches the return-navigation signal and releases the
 * command.
 */
using System;
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using RSG;
using strange.extensions.command.impl;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Framework.Commands.Tournaments
{
	public class ClaimTournamentPrizesCommand : Command
	{
		[Inject] public ITournamentsFxManager TournamentFxManager { get; set; }
		[Inject] public ITournamentsService TournamentService { get; set; }
		[Inject] public CKMClient CkmClient { get; set; }
		[Inject] public TournamentClaimedReturnCrmNavSignal ReturnNavButtonSignal { get; set; }
		[Inject] public ICoroutineService CoroutineService { get; set; }

		private readonly string _tournamentId;
		private readonly List<TournamentValuableGift> _giftsList;

		public ClaimTournamentPrizesCommand(ClaimTournamentGiftSignalParam claimParam)
		{
			_tournamentId = claimParam.TournamentId;
			_giftsList = claimParam.GiftsList;
		}
		
		public override void Execute()
		{
			// Each step's own Catch rethrows, so a rejection skips every later Then. Done's empty
			// handler then absorbs the error, and DoneSuccess runs only when every step resolves.
			TournamentService.GetTournament(_tournamentId)
				.Catch(e => LogFail(e))
				.Then(t => ClaimTournamentRequest(_tournamentId).Catch(e => LogFail(e)))
				.Then(() => TournamentService.Claim(_tournamentId).Catch(e => DoneFail(e, "Can't claim tournament")))
				.Then(() => TransitionToWheelIfNeeded()
					.Then(() => TournamentFxManager.PlayClaimTournamentPrizeEffect(_giftsList))
					.Catch(e => DoneFail(e, "Claim effect playback error")))
				.Then(() => TournamentService.EraseTournament(_tournamentId).Catch(e => DoneFail(e, "Cant erase tournament")))
				.Done(DoneSuccess, e => { });
		}

		/// <summary>
		/// Rethrowing after Fail keeps the returned promise rejected, so the chain's later steps
		/// are skipped.
		/// </summary>
		private void LogFail(Exception e)
		{
			Debugger.Log(e.Message, Debugger.LogLevelType.Error);
			Fail();
			throw e;
		}
		
		/// <summary>
		/// Like LogFail, but it reports the step's message to Crashlytics and to the trace log
		/// before failing.
		/// </summary>
		private void DoneFail(Exception e, string logMessage)
		{
			CrashlyticsCustomLogsManager.LogFail(CrashlyticsCustomExceptionType.TournamentService, logMessage, e.Message);
			JellyServiceLocator.TraceLogManager.WriteEntry("Can't claim tournament gifts. Error: " + logMessage, "Main");
			Fail();
			throw e;
		}
		
		private void DoneSuccess()
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("Tournament gifts claimed", "Main");
			ReturnNavButtonSignal.Dispatch();
			Release();
		}

		/// <summary>
		/// Turns the client's callback into a promise: a null or invalid response rejects it, and
		/// any other response resolves it.
		/// </summary>
		private IPromise ClaimTournamentRequest(string tournamentId)
		{
			Promise promise = new Promise();
			CkmClient.ClaimTournament(tournamentId, response =>
			{
				if (response == null || !response.IsValid)
				{
					promise.Reject(new Exception("Failed to claim tournament prize on server. "));
					return;
				}

				promise.Resolve();
			});
			return promise;
		}
		
		/// <summary>
		/// Resolves at once when the state is already Wheel. Otherwise it returns the transition's
		/// promise, so the prize effect waits for the transition to finish.
		/// </summary>
		private IPromise TransitionToWheelIfNeeded()
		{
			if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Wheel)
			{
				return Promise.Resolved();
			}
					
			return JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionPromised(
				TransitionManager.TransitionState.Wheel, 
				TransitionManager.TransitionTrigger.None);
		}
	}
}
