/*
 * Shows the popup for the first tournament, limiting input to UGUI and showing a loader while its
 * visual data loads. The trigger and retry flag from the constructor are used when fetching the
 * data and building the popup data. Success and failure both unlock input, hide the loader and
 * open the popup; on failure the popup gets null visual data.
 */
using System;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Input;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Tournaments
{
    public class ShowTournamentPopupCommand : Command
    {
        [Inject] public ITournamentsService TournamentService { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ShowLoaderSignal ShowLoaderSignal { get; set; }
        [Inject] public ILegacyInputManager InputManager { get; set; }

        private readonly TournamentPopupTrigger _popupTrigger;
        /// <summary>
        /// Passed as the second argument to GetTournamentVisualData.
        /// </summary>
        private readonly bool _forceRetry;
        private InputLockObject _inputLock;

        public ShowTournamentPopupCommand(TournamentPopupTrigger popupTrigger, bool forceRetry)
        {
            _popupTrigger = popupTrigger;
            _forceRetry = forceRetry;
        }

        public override void Execute()
        {
            _inputLock = InputManager.LockInput(
          new InputLockRequest(InputMode.UGuiOnly, "Tournament Popup Trigger", "Show Tournament Trigger", false));

            ShowLoaderSignal.Dispatch(true);
            GetVisualDataAndShowPopup();
        }

        private void GetVisualDataAndShowPopup()
        {
            // The id lookup is chained into the visual data request, so a failure in either step
            // reaches OnFailed.
            TournamentService.GetFirstTournamentId()
                .Then(tournamentId => TournamentService.GetTournamentVisualData(tournamentId, _forceRetry))
                .Catch(OnFailed)
                .Done(OnSuccess);
        }

        private void OpenTournamentPopup(TournamentVisualData visualData)
        {
            TournamentPopupData popupData = new TournamentPopupData(_popupTrigger, visualData);
            PopupManager.ShowPopup(PopupNamesType.Tournament, popupData);
        }

        private void OnSuccess(TournamentVisualData visualData)
        {
            InputManager.UnlockInput(_inputLock);
            ShowLoaderSignal.Dispatch(false);
            OpenTournamentPopup(visualData);
        }

        private void OnFailed(Exception exception)
        {
            InputManager.UnlockInput(_inputLock);
            ShowLoaderSignal.Dispatch(false);
            // The popup is still shown on failure, with null visual data, so the popup has to
            // handle that case.
            OpenTournamentPopup(null);
        }
    }
}
