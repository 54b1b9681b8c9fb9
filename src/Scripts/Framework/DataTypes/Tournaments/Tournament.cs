/*
 * Tracks one tournament on the client, built from a server TournamentInfo: its countdown,
 * lifecycle state, player score and entry eligibility. The constructor copies the server fields,
 * derives the first state from the remaining seconds and the claim flag, and applies it through
 * SetIntoState. While the state is Running, SetIntoState subscribes UpdateRunningTournament to the
 * coroutine service's per-second tick. Each tick counts RemainingSeconds down and raises
 * TimerUpdate; at zero the state moves to FinishedNotClaimed and raises Finished, and Claim moves
 * it to FinishedAndClaimed and raises Claimed. SyncTimer replaces the countdown with an outside
 * value, and ConsumeScore hands out the score gained since the previous call.
 */
using System;
using System.Collections.ObjectModel;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using Web_Service.ServerObjects.DataObjects;


namespace PirateKings.Framework.DataTypes.Tournaments
{
    public class Tournament : IDisposable
    {
        public event Action<double> TimerUpdate;
        public event Action<Tournament, TournamentStateType, TournamentStateType> StateChanged;
        public event Action<Tournament> Finished;
        public event Action<Tournament> Claimed;
        public event Action<long, long> PlayerScoreChanged;
        
        private readonly ICoroutineService _coroutineService;
        private TournamentStateType _state;
        private long _currentPlayerScore;
        
        /// <summary>
        /// Backing field for IsEligibleForTournament, whose setter logs only when the value changes
        /// from false to true.
        /// </summary>
        private bool _isEligableForTournament;

        public Tournament(TournamentInfo tournamentInfo, ICoroutineService coroutineService)
        {
            _coroutineService = coroutineService;
            Id = tournamentInfo.TournamentId;
            Description = tournamentInfo.Description;

            // With no leaderboard status, both scores stay 0 and LeaderboardId stays null, so
            // UpdateLeaderboardId can still fill it in later. Negative server scores are clamped
            // to 0, and current and unconsumed start equal, so there are no unconsumed points at
            // construction.
            if(tournamentInfo.LeaderboardStatus != null)
            {
                LeaderboardId = tournamentInfo.LeaderboardStatus.LeaderboardId;
                CurrentPlayerScore = (long)Math.Max(0, tournamentInfo.LeaderboardStatus.PlayerScore);
                UnconsumedPlayerScore = (long)Math.Max(0, tournamentInfo.LeaderboardStatus.PlayerScore);
            }

            MinScoreForEntry = tournamentInfo.MinScoreForEntry;
            
            // Without dynamic data, Actions and AssetBundleId stay null and AssetBundleVersion
            // stays 0.
            if (tournamentInfo.TournamentDynamicData != null)
            {
                Actions = new ReadOnlyCollection<TournamentAction>(tournamentInfo.TournamentDynamicData.TournamentActions);

                AssetBundleId = tournamentInfo.TournamentDynamicData.AssetBundleId;
                AssetBundleVersion = tournamentInfo.TournamentDynamicData.AssetBundleVer;
            }
            
            ShowTimerRemainingSeconds = tournamentInfo.ShowTimerBeforeTournamentEndedInSec;
            
            IsTournamentClaimed = tournamentInfo.IsTournamentClaimed;
            
            RemainingSeconds = tournamentInfo.RemaningTimeInSec;

            // RemainingSeconds must already be set because the initial state is derived from it.
            // No handler can be attached yet, so any StateChanged or Finished event raised here
            // reaches no subscriber.
            TournamentStateType currentState = GetInitialTournamentState(RemainingSeconds, IsTournamentClaimed);
            SetIntoState(currentState);

            // Computed after the score is set; a true result logs the leaderboard-entry trace,
            // because the field starts out false.
            IsEligibleForTournament = CurrentPlayerScore >= MinScoreForEntry;
            
            string tcMessage = $"Tournament data received. Is Player eligible for leaderboard: {IsEligibleForTournament}";
            
            JellyServiceLocator.TraceLogManager.WriteEntry(tcMessage, "Main");
        }

        public void Dispose()
        {
            // Nulling each event field drops every subscriber at once.
            TimerUpdate = null;
            StateChanged = null;
            Finished = null;
            Claimed = null;
            PlayerScoreChanged = null;
        }

        private void SetIntoState(TournamentStateType currentState)
        {
            State = currentState;
            // Removing the handler before each transition keeps it from being added twice when
            // Running is entered again.
            _coroutineService.EachSecond -= UpdateRunningTournament;

            // The None state only logs and leaves the per-second handler detached.
            if(State == TournamentStateType.None)
            {
                Debugger.Log($"Tournament {Id} has been set to invalid state", Debugger.LogLevelType.Log);
                return;
            }

            if(State == TournamentStateType.Running)
            {
                _coroutineService.EachSecond += UpdateRunningTournament;
            }
            else if(State == TournamentStateType.FinishedNotClaimed)
            {
                // Once finished, timer listeners are discarded, so later SyncTimer calls notify
                // nobody.
                TimerUpdate = null;
                _coroutineService.EachSecond -= UpdateRunningTournament;
                TraceLogTournamentFinished();
                Finished.SafeInvoke(this);
            }
            else if(State == TournamentStateType.FinishedAndClaimed)
            {
                TimerUpdate = null;
                _coroutineService.EachSecond -= UpdateRunningTournament;
                Claimed.SafeInvoke(this);
            }
        }

        private void UpdateRunningTournament()
        {
            const long minValue = 0;
            // Decrements first, then clamps: 1 becomes 0 and ends the tournament, while 0 stays 0.
            RemainingSeconds = Math.Max(minValue, --RemainingSeconds);
            
            TimerUpdate.SafeInvoke(RemainingSeconds);
            if(RemainingSeconds <= 0)
            {
                // The transition also detaches this handler, so ticking stops.
                SetIntoState(TournamentStateType.FinishedNotClaimed);
                return;
            }
        }

        public void SyncTimer(long remainingSeconds)
        {
            // Negative values clamp to 0. The state moves to finished only from Running, so an
            // already finished or claimed tournament does not raise Finished again.
            RemainingSeconds = Math.Max(0L, remainingSeconds);
            TimerUpdate.SafeInvoke(RemainingSeconds);
            if(RemainingSeconds <= 0 && State == TournamentStateType.Running)
            {
                SetIntoState(TournamentStateType.FinishedNotClaimed);
            }
        }

        public void UpdateLeaderboardId(string serverLeaderboardId)
        {
            
            // The first non-empty id wins, and later server ids are ignored.
            if (!string.IsNullOrEmpty(LeaderboardId))
            {
                return;
            }
            
            if (string.IsNullOrEmpty(serverLeaderboardId))
            {
                return;
            }

            LeaderboardId = serverLeaderboardId;
        }

        /// <summary>
        /// A value of 0 or less counts as finished, split by the claim flag, and anything above 0
        /// counts as Running. For example, (0, false) gives FinishedNotClaimed and (30, false)
        /// gives Running.
        /// </summary>
        private TournamentStateType GetInitialTournamentState(long remainingSeconds, bool isClaimed)
        {
            bool isFinished = remainingSeconds <= 0;
            if(isFinished && !isClaimed)
            {
                return TournamentStateType.FinishedNotClaimed;
            }

            if(isFinished && isClaimed)
            {
                return TournamentStateType.FinishedAndClaimed;
            }

            if(remainingSeconds > 0)
            {
                return TournamentStateType.Running;
            }

            return TournamentStateType.None;
        }

        public void Claim()
        {
            // Repeated calls do nothing. A claim made from any state, including Running, goes
            // straight to FinishedAndClaimed.
            if(IsTournamentClaimed)
            {
                return;
            }

            IsTournamentClaimed = true;

            SetIntoState(TournamentStateType.FinishedAndClaimed);
        }

        public void SetPlayerScore(int newScore)
        {
            // Eligibility is recomputed on every set, so it can turn false again, and crossing the
            // threshold upward once more logs again.
            CurrentPlayerScore = newScore;
            IsEligibleForTournament = CurrentPlayerScore >= MinScoreForEntry;
        }

        public long ConsumeScore()
       { 
            // Returns the gain since the last consume and marks it as consumed. For example, with
            // current 150 and unconsumed 100 it returns 50, and a second call returns 0. Unlike
            // UnconsumedPointsAmount, the result is not clamped, so a lowered score yields a
            // negative value.
            var score = (CurrentPlayerScore - UnconsumedPlayerScore);
            UnconsumedPlayerScore = CurrentPlayerScore;
            return score;
        }

        private void TracelogPlayerEnteredLeaderboard()
        {
            string tcMessage = "Player has just entered leaderboard. Is Player eligable for leaderboard: true";
            JellyServiceLocator.TraceLogManager.WriteEntry(tcMessage, "Main");
        }
        
        private void TraceLogTournamentFinished()
        {
            string tcMessage = $"Tournament {Id} has finished.";
            JellyServiceLocator.TraceLogManager.WriteEntry(tcMessage, "Main");
        }

        public ReadOnlyCollection<TournamentAction> Actions { get; private set; }
        
        public TournamentStateType State
        {
            get { return _state; }
            set
            {
                // Equal values return early, so StateChanged fires only on a real change and
                // carries the old and new states.
                if(value == _state)
                {
                    return;
                }

                TournamentStateType oldState = _state;
                _state = value;
                StateChanged.SafeInvoke(this, oldState, _state);
            }
        }

        public string Id { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Writing this directly skips TimerUpdate and the finish transition that SyncTimer
        /// performs.
        /// </summary>
        public long RemainingSeconds { get; set; }
        public long UnconsumedPlayerScore { get; private set; }

        public long CurrentPlayerScore
        {
            get { return _currentPlayerScore; }
            set
            {
                // Equal values return early, so PlayerScoreChanged fires only on a real change,
                // passing the old score then the new one.
                if(_currentPlayerScore == value)
                {
                    return;
                }

                long oldScore = _currentPlayerScore;
                _currentPlayerScore = value;
                PlayerScoreChanged.SafeInvoke(oldScore, _currentPlayerScore);
            }
        }

        public bool HasUnconsumedPoints
        {
            get { return CurrentPlayerScore > UnconsumedPlayerScore; }
        }

        /// <summary>
        /// Clamped at 0. For example, current 80 with unconsumed 100 gives 0.
        /// </summary>
        public long UnconsumedPointsAmount { get { return Math.Max(0, CurrentPlayerScore - UnconsumedPlayerScore); } }

        public int MinScoreForEntry { get; set; }

        public bool IsEligibleForTournament
        {
            get { return _isEligableForTournament; }
            set
            {
                bool oldValue = _isEligableForTournament;
                _isEligableForTournament = value;

                bool isPlayerEnteredLeaderboard = !oldValue && _isEligableForTournament;
                if(isPlayerEnteredLeaderboard)
                {
                    TracelogPlayerEnteredLeaderboard();
                }
            }
        }

        public string LeaderboardId { get; private set; }
        public double ShowTimerRemainingSeconds { get; private set; }
        public bool IsTournamentClaimed { get; private set; }
        public string AssetBundleId { get; private set; }
        public int AssetBundleVersion { get; private set; }
    }
}
