/*
 * Plays the flying skull effect for the first tournament's unconsumed points, then signals that
 * the skulls reached the counter. The command is retained across the promise chain. It is released
 * on every outcome: no tournament found, no unconsumed points, effect failure, or success.
 */
using System;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Tournaments
{
	public class ConsumeTournamentPointsCommand : Command
	{
		[Inject] public ITournamentsFxManager TournamentsFxManager { get; set; }
		[Inject] public ITournamentsService TournamentService { get; set; }
		[Inject] public SkullReachedCounterSignal SkullReachedCounterSignal { get; set; }
		
		public ConsumeTournamentPointsCommand() {}
		
		public override void Execute()
		{
            Retain();
			TournamentService.GetFirstTournament()
				.Catch(e =>
				{
					Debugger.Log("Consume points: Can't find tournament");
					Release();
				})
				.Done(t =>
				{
					if (!t.HasUnconsumedPoints)
					{
						Release();
						return;
					}
					
					// The unconsumed points are cast to int before being passed to the effect.
					PlayFlyingSkullEffect((int)t.UnconsumedPointsAmount, t.Id);
				});
		}
		
		private void PlayFlyingSkullEffect(int receivedPoints, string tournamentId)
		{
			TournamentService.GetTournamentVisualData(tournamentId, false)
				.Then(visualData => TournamentsFxManager.PlayTournamentSkullToPointerEffect(receivedPoints, visualData))
				.Catch(OnFailed)
				.Done(OnSuccess);
		}
		
		private void OnFailed(Exception exception)
		{
			Debugger.Log(exception.Message);
			Release();
		}
		
		private void OnSuccess()
		{
			// The counter signal fires only after the effect promise resolves.
			SkullReachedCounterSignal.Dispatch();
			Release();
		}
	}
}
