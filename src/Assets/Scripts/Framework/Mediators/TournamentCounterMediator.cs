/*
 * Drives a tournament counter bar on screen. On registration it fetches the first tournament from
 * the tournaments service, starts loading its visual assets, and picks a display mode from the
 * tournament's state. A running tournament subscribes the mediator to timer and finish events and
 * to menu show and hide events, and finishing switches the view to a finished look. Claiming, a
 * null tournament, a failed fetch or an unhandled state destroys the view's game object. Clicks
 * dispatch a popup signal, and each skull arrival animates and consumes the pending tournament
 * points.
 */
using System;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Framework.Views;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;
using RSG;

namespace PirateKings.Framework.Mediators
{
    public class TournamentCounterMediator : Mediator
    {
        /// <summary>
        /// Sets how many accepted clicks per initialization are flagged as first clicks; with 1,
        /// only the first click after a tournament is attached passes true to the popup signal.
        /// </summary>
        private const int GET_VISUAL_DATA_RETRIES_COUNT_PER_SESSION = 1;
        private Tournament _attachedTournament;
        private double _remainingSecondsToShowTimer;
        private IPromise<TournamentVisualData> _loadVisualDataPromise;
        /// <summary>
        /// Counts only clicks that passed the state checks in OnViewClick, and is reset to zero at
        /// the end of InitializeWithTournament.
        /// </summary>
        private int _counterClicksCount;

        [Inject] public TutorialManager TutorialManager { get; set; }
        [Inject] public TransitionManager TransitionManager { get; set; }

        [Inject] public TournamentCounterView View { get; set; }
        [Inject] public SkullReachedCounterSignal SkullReachedCounterSignal { get; set; }
        [Inject] public ITournamentsService TournamentService { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ShowTournamentPopupSignal ShowTournamentPopupSignal { get; set; }

        public override void OnRegister()
        {
            View.Click += OnViewClick;
            SkullReachedCounterSignal.AddListener(OnSkullReachedCounter);
            // Handlers are attached before Initialize, because Initialize can destroy the view's
            // game object when the tournament is missing or in an unhandled state.
            Initialize();
            base.OnRegister();
        }

        public override void OnRemove()
        {
            View.Click -= OnViewClick;
            // Both groups are unsubscribed whatever state was reached; removing a C# event handler
            // that was never added has no effect.
            UnsubscribeFromGameEvents();
            UnsubscribeFromTournamentEvents();
            SkullReachedCounterSignal.RemoveListener(OnSkullReachedCounter);
            base.OnRemove();
        }

        public void UpdateAssets(TournamentVisualData visualData)
        {
            View.UpdateAssets(visualData);
        }

        private void SubscribeToGameEvents()
        {
            // Each handler is removed before it is added, so the running-to-finished path, which
            // calls this twice, never registers a handler twice; two different events route to
            // TryShow.
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= TryShow;
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu += TryShow;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= TryHide;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu += TryHide;
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged += OnSideMenuStateChanged;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= TryShow;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest += TryShow;
        }

        private void OnViewClick()
        {
            // Clicks are dropped during steal or attack states and during any transition, before
            // the click sound plays or the counter changes.
            bool isInStealState = TransitionManager.CurrentState == TransitionManager.TransitionState.Steal ||
                                  TransitionManager.CurrentState == TransitionManager.TransitionState.Attack;
            bool ignoreClick = isInStealState || TransitionManager.IsTransitioning;
            
            if (ignoreClick)
            {
                return;
            }

            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
            // Example: with the count at 0, 0 < 1 gives isFirstClick true and the count becomes 1;
            // every later click sends false until a tournament is initialized again.
            bool isFirstClick = _counterClicksCount < GET_VISUAL_DATA_RETRIES_COUNT_PER_SESSION;
            _counterClicksCount++;
            ShowTournamentPopupSignal.Dispatch(TournamentPopupTrigger.CounterBar, isFirstClick);
        }

        private void UnsubscribeFromGameEvents()
        {
            JellyServiceLocator.GameplayEventBus.ShowTopRightMenu -= TryShow;
            JellyServiceLocator.GameplayEventBus.HideTopRightMenu -= TryHide;
            JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
            JellyServiceLocator.GameplayEventBus.PromotinalNavButtonShowRequest -= TryShow;
        }

        private void UnsubscribeFromTournamentEvents()
        {
            // Null when no tournament was ever attached, for example after the fetch in Initialize
            // failed.
            if (_attachedTournament != null)
            {
                _attachedTournament.Claimed -= AttachToClaimed;
                _attachedTournament.TimerUpdate -= OnTournamentTimerUpdate;
                _attachedTournament.Finished -= AttachToFinishedTournament;
            }
        }

        private void OnSideMenuStateChanged(MainMenuState state)
        {
            // Other menu states leave the bar's visibility unchanged.
            switch (state)
            {
                case MainMenuState.Closed:
                    TryShow();
                    break;
                case MainMenuState.SideMenuOpened:
                    TryHide();
                    break;
            }
        }

        private void TryShow()
        {
            // Showing is skipped when the main menu tab is hidden, a tutorial runs or a transition
            // is in progress.
            bool isOnDisallowedScreen =
                !JellyServiceLocator.MainMenuInterface.IsTabVisible || TutorialManager.InTutorial || TransitionManager.IsTransitioning;
            if (isOnDisallowedScreen)
            {
                return;
            }

            View.Show();
        }

        private void TryHide()
        {
            // Hiding is blocked only during a tutorial, unlike TryShow, which also checks
            // transitions and tab visibility.
            if (TutorialManager.InTutorial)
            {
                return;
            }

            View.Hide();
        }

        private void Initialize()
        {
            // A rejected fetch is not retried; the counter is removed instead.
            TournamentService.GetFirstTournament()
                .Then(tournament => { InitializeWithTournament(tournament); })
                .Catch(e =>
                {
                    Debugger.Log("Failed to get tournament", Debugger.LogLevelType.Error);
                    DestroyCounter();
                });
        }

        private void InitializeWithTournament(Tournament tournament)
        {
            if (tournament == null)
            {
                DestroyCounter();
                return;
            }



            // Assets reach the view whenever this promise resolves, separately from the state
            // handling below.
            _loadVisualDataPromise = TournamentService.GetTournamentVisualData(tournament.Id, false)
                .Then(visualData => { View.UpdateAssets(visualData); });

            _remainingSecondsToShowTimer = tournament.ShowTimerRemainingSeconds;

            _attachedTournament = tournament;

            // Claimed is subscribed for every state, so a later claim tears the counter down;
            // removing first prevents a double subscription.
            _attachedTournament.Claimed -= AttachToClaimed;
            _attachedTournament.Claimed += AttachToClaimed;

            // FinishedAndClaimed goes straight to teardown through AttachToClaimed, and any other
            // state destroys the counter without hiding it first.
            switch (tournament.State)
            {
                case TournamentStateType.FinishedNotClaimed:
                    AttachToFinishedTournament(_attachedTournament);
                    break;
                case TournamentStateType.Running:
                    AttachToRunningTournament(_attachedTournament);
                    break;
                case TournamentStateType.FinishedAndClaimed:
                    AttachToClaimed(_attachedTournament);
                    break;
                default:
                    DestroyCounter();
                    break;
            }

            _counterClicksCount = 0;
        }

        private void AttachToFinishedTournament(Tournament tournament)
        {
            SubscribeToGameEvents();
            // Once finished, timer updates stop and Finished is not needed again; Claimed stays
            // subscribed so a later claim still destroys the counter.
            tournament.TimerUpdate -= OnTournamentTimerUpdate;
            tournament.Finished -= AttachToFinishedTournament;

            View.SetTournamentFinishedState();
            TryShow();

            var logString = $"Tournament counter bar is set to FINISHED state. TournamentId={tournament.Id}";
            JellyServiceLocator.TraceLogManager.WriteEntry(logString);
        }
        private void AttachToRunningTournament(Tournament tournament)
        {
            SubscribeToGameEvents();
            tournament.Finished -= AttachToFinishedTournament;
            tournament.Finished += AttachToFinishedTournament;
            tournament.TimerUpdate -= OnTournamentTimerUpdate;
            tournament.TimerUpdate += OnTournamentTimerUpdate;
            View.SetInitialState(tournament.CurrentPlayerScore);

            // On the mingle screen the bar starts hidden and waits for a menu event to show it.
            if (TransitionManager.IsOnMingleScreen)
            {
                TryHide();
            }
            else
            {
                TryShow();
            }

            var logString = $"Tournament counter bar is set to RUNNING state. TournamentId={tournament.Id}";
            JellyServiceLocator.TraceLogManager.WriteEntry(logString);
        }

        private void AttachToClaimed(Tournament tournament)
        {
            // Every menu and tournament handler is detached before the view is destroyed, so no
            // later event reaches the destroyed view.
            UnsubscribeFromGameEvents();
            tournament.TimerUpdate -= OnTournamentTimerUpdate;
            tournament.Finished -= AttachToFinishedTournament;
            tournament.Claimed -= AttachToClaimed;
            TryHide();

            var logString = $"Tournament counter bar has been DESTROYED. Tournament is claimed TournamentId={tournament.Id}";
            JellyServiceLocator.TraceLogManager.WriteEntry(logString);

            DestroyCounter();
        }

        private void OnTournamentTimerUpdate(double remainingTime)
        {
            // The timer appears only once the remaining time falls to the threshold captured at
            // initialization; with a threshold of 3600, an update of 5000 is ignored and 3000 is
            // shown.
            if (remainingTime <= _remainingSecondsToShowTimer)
            {
                View.UpdateTimer(remainingTime);
            }
        }

        private void OnSkullReachedCounter()
        {
            View.BounceSkull();
            ConsumeTournamentPoints();
        }

        private void ConsumeTournamentPoints()
        {
            // The tournament is fetched again rather than read from the attached field, and the
            // view is given both scores before ConsumeScore runs, so it animates from values taken
            // before consumption; the int casts drop any fraction.
            TournamentService.GetFirstTournament().Then(t =>
            {
                View.PlayPointsConsumed((int)t.UnconsumedPlayerScore, (int)t.CurrentPlayerScore);
                t.ConsumeScore();
            }).Catch(exception =>
            {
                Debugger.Log(exception.Message, Debugger.LogLevelType.Error);
                CrashlyticsCustomLogsManager.LogFail(CrashlyticsCustomExceptionType.TournamentCounterBar, "FailedToConsumeTournamentPoints", exception.Message);
            });
        }

        private void DestroyCounter()
        {
            // This can run before any tournament is attached, which the null check in
            // UnsubscribeFromTournamentEvents allows.
            _loadVisualDataPromise = null;
            UnsubscribeFromTournamentEvents();
            UnityEngine.Object.Destroy(View.gameObject);
        }
    }
}
