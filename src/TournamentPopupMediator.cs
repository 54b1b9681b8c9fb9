/*
 * Drives the tournament popup: on register it locks input to UI-only, shows a loader and requests
 * the first tournament, and the result picks one of two paths. A tournament in the
 * FinishedNotClaimed state goes to the claim-prize view. Any other state goes to the running view
 * with a per-second countdown and, for eligible players, a leaderboard. Both paths fetch the
 * leaderboard and flatten its ranked positions into tier header rows, each followed by the players
 * that tier's position rule matches, recording the current player's rank and tier for analytics.
 * Closing unsubscribes, sends analytics for the view's current state, releases the input lock and
 * dispatches the prize-claim signal only from the claim view.
 */
namespace PirateKings.Framework.Mediators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Web_Service.ServerObjects.Responses;
    using DataTypes;
    using DataTypes.Tournaments;
    using InAppPurchase;
    using Input;
    using MideRel;
    using MideRel.Extensions;
    using Services;
    using Signals.Popups;
    using Signals.Tournaments;
    using Views;
    using global::Web_Service.ServerObjects.DataObjects;

    public class TournamentPopupMediator : BasePopupMediator<TournamentPopupData>
    {
        [Inject]
        public TournamentPopupView View { get; set; }

        [Inject]
        public ITournamentsService TournamentsService { get; set; }

        [Inject]
        public ShowLoaderSignal ShowLoaderSignal { get; set; }

        [Inject]
        public ClaimTournamentPrizesSignal ClaimTournamentPrizesSignal { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        private SimplePlayer CurrentPlayer
        {
            // Read fresh on every access; its SecretKey is what leaderboard PlayerIds are compared
            // against to mark the current player's row.
            get { return LoginResponseContainer.LoginResponse.PlayerMetaData; }
        }

        /// <summary>
        /// Prize tiers of the most recently processed leaderboard; it stays null until
        /// GetLeaderboardItems runs and is replaced on each call.
        /// </summary>
        private List<TournamentLeaderboardPositionPrize> _lastLeaderBoardPositionPrizes;

        /// <summary>
        /// Rows currently handed to the view. GetPlayersInTier checks new rows against it before it
        /// is cleared and refilled, so the check compares against the previous load; on the first
        /// load it is empty and nothing is skipped.
        /// </summary>
        private readonly List<TournamentViewData> _leaderboardItems = new List<TournamentViewData>();

        /// <summary>
        /// Reported as the explanation click count in the leaderboard-closed analytics event.
        /// </summary>
        private int _explanationClicksAmount;

        /// <summary>
        /// Prize JSON of an ended tournament; it stays empty unless gift information arrived, and
        /// it is sent with the prize-view-closed event.
        /// </summary>
        private string _tournamentGiftInformationJson = string.Empty;

        /// <summary>
        /// Taken in OnRegister and handed back in OnViewCloseClicked.
        /// </summary>
        private InputLockObject _inputLock;

        /// <summary>
        /// Replaced in SetClaimPrizeView; the close handler dispatches it only when its
        /// TournamentId is non-empty.
        /// </summary>
        private ClaimTournamentGiftSignalParam _claimTournamentGiftSignalParam = new ClaimTournamentGiftSignalParam();

        /// <summary>
        /// Seeded from the tournament, possibly overwritten by the leaderboard response, and
        /// counted down by OnTimerUpdate; ShowClaimPrizeView reads it to decide whether to animate.
        /// </summary>
        private long _remainingSeconds;

        private long _playerScore;

        private string _tournamentId;

        private string _leaderboardId;

        private string _currentPlayerTierName;

        /// <summary>
        /// One-based rank of the current player, set only when a tier contains that player; it
        /// stays 0 otherwise.
        /// </summary>
        private int _currentPlayerRank;

        public override void OnRegister()
        {
            base.OnRegister();
            // UGuiOnly keeps UI clicks working while other input is blocked until the popup
            // closes.
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Tournament Popup",
                "Tournament Show Popup"));

            // Content stays hidden behind the loader until the async tournament request settles;
            // each path later turns the loader off and shows either content or the claim view.
            View.HideContentView();
            SubscribeToEvents();
            ShowLoaderSignal.Dispatch(true);
            View.UpdateAssets(PopupData.VisualData);
            View.PlayOpenAnimation();

            // Catch routes request failures to OnFailed, which still reveals the content so the
            // popup can be closed.
            TournamentsService.GetFirstTournament()
                .Then(SetupTournament)
                .Catch(OnFailed);
        }

        public override void OnRemove()
        {
            // The view animation is stopped here as well so nothing keeps running after removal.
            UnsubscribeFromEvents();
            View.StopCalculatingResultsAnimation();
            base.OnRemove();
        }

        private void SubscribeToEvents()
        {
            View.CloseClicked += OnViewCloseClicked;
            View.ExplanationClick += OnExplanationClick;
        }

        private void SubscribeToTimer(long initialRemainingSeconds)
        {
            _remainingSeconds = initialRemainingSeconds;
            // Removing before adding keeps a single subscription even if this is called more than
            // once.
            CoroutineService.EachSecond -= OnTimerUpdate;
            CoroutineService.EachSecond += OnTimerUpdate;
        }

        private void UnsubscribeFromTimer()
        {
            CoroutineService.EachSecond -= OnTimerUpdate;
        }

        private void UnsubscribeFromEvents()
        {
            UnsubscribeFromTimer();
            View.CloseClicked -= OnViewCloseClicked;
            View.ExplanationClick -= OnExplanationClick;
        }

        private void OnExplanationClick()
        {
            _explanationClicksAmount++;
        }

        private void SetupTournament(Tournament currentTournament)
        {
            _playerScore = currentTournament.CurrentPlayerScore;
            _remainingSeconds = currentTournament.RemainingSeconds;
            _tournamentId = currentTournament.Id;
            _leaderboardId = currentTournament.LeaderboardId;

            // Converted before branching, but only the running view uses the actions.
            var tournamentActions = ConvertToActionViewData(currentTournament.Actions);

            var isPlayerFinishedNotClaimed =
                currentTournament.State == TournamentStateType.FinishedNotClaimed;

            if (isPlayerFinishedNotClaimed)
            {
                // The claim path never starts the countdown timer.
                ShowClaimPrizeView(currentTournament);
            }
            else
            {
                View.SetView(_playerScore, CurrentPlayer, _remainingSeconds, tournamentActions);

                // OnTimerUpdate reads the field, so if SetLeaderboardView later overwrites
                // _remainingSeconds the countdown continues from the server's value.
                SubscribeToTimer(_remainingSeconds);
                SetLeaderboardView(currentTournament);
            }
        }

        private void ShowClaimPrizeView(Tournament currentTournament)
        {
            var finalPlayerScore = currentTournament.CurrentPlayerScore;

            // Ineligible players get the claim view with rank 0 and no gift information, without a
            // leaderboard request.
            if (!currentTournament.IsEligibleForTournament)
            {
                SetClaimPrizeView(currentTournament.Id, finalPlayerScore, 0, null);
                return;
            }

            TournamentsService.GetTournamentLeaderboard(currentTournament.Id)
                .Then(leaderboardResponse =>
                {
                    var leaderboard = leaderboardResponse.Leaderboard;

                    if (leaderboard == null)
                    {
                        Debugger.Log("Tournament leaderboard is null", Debugger.LogLevelType.Error);
                        SetClaimPrizeView(currentTournament.Id, finalPlayerScore, 0, null);
                        return;
                    }

                    // On this path no timer ran, so this is still the tournament's
                    // RemainingSeconds from SetupTournament.
                    var localRemaningTime = _remainingSeconds;
                    var serverRemainingTime = leaderboardResponse.RemaningTimeInSec;

                    var isRemainingTimeZero = localRemaningTime <= 0;
                    var isGetResultAboutToCome = serverRemainingTime > 0;

                    // The animation runs only when the local time is used up but the server still
                    // reports time left; for example, local 0 and server 30 animate and show the
                    // current leaderboard, while local 0 and server 0 go straight to the claim
                    // view.
                    var isRenderResultsWithAnimation = isRemainingTimeZero && isGetResultAboutToCome;

                    if (isRenderResultsWithAnimation)
                    {
                        View.StartCalculatingResultsAnimation();

                        var leaderboardItems = GetLeaderboardItems(leaderboardResponse.Leaderboard);
                        if (leaderboardItems.Count != 0)
                        {
                            _leaderboardItems.Clear();
                            _leaderboardItems.AddRange(leaderboardItems);
                            // The explanation is never auto-shown on this path.
                            ShowLeaderboardView(leaderboardItems, false);
                        }
                    }

                    var leaderboardPlayers = ConvertToLeaderboardPlayers(leaderboard.Positions);
                    // Yields 0 when the current player is absent; SingleOrDefault throws if more
                    // than one row matches.
                    var playerPosition = leaderboardPlayers.Where(player => player.IsCurrentPlayer)
                        .Select(player => player.PlayerPosition).SingleOrDefault();
                    var giftInformation = leaderboardResponse.GiftInformation;

                    // Reached whether or not the animated leaderboard was shown.
                    SetClaimPrizeView(currentTournament.Id, finalPlayerScore, playerPosition, giftInformation);
                })
                .Catch(OnFailed);
        }

        private void SetClaimPrizeView(string tournamentId, long playerScore, int playerRank, TournamentGiftInformation giftInfo)
        {
            // A new parameter object is built each time, so values from an earlier call are not
            // carried into this claim.
            _claimTournamentGiftSignalParam = new ClaimTournamentGiftSignalParam {TournamentId = tournamentId};

            if (giftInfo != null)
            {
                _tournamentGiftInformationJson = giftInfo.GetEndedTournamentPrizeJson();
                _claimTournamentGiftSignalParam.GiftsList = giftInfo.EndedTournamentPrize;

                // The same prize JSON goes to both the analytics open event and the trace log.
                SendTournamentPrizeViewOpen(playerScore, giftInfo.GetEndedTournamentPrizeJson());
                TraceLogTournamentEndPopupOpened(playerScore, giftInfo.GetEndedTournamentPrizeJson());
            }
            else
            {
                SendTournamentPrizeViewOpen(playerScore, string.Empty);
                TraceLogTournamentEndPopupOpened(playerScore, string.Empty);
            }

            View.ShowClaimPrizeView(playerScore, playerRank, _claimTournamentGiftSignalParam.GiftsList);
            ShowLoaderSignal.Dispatch(false);
        }

        private void TraceLogTournamentEndPopupOpened(long score, string giftsInfo)
        {
            // "Is Player win" is true exactly when the gifts JSON is non-empty.
            string message = string.Format("Tournament end popup opened. Score={0}. Is Player win={1}. Gifts: {2}",
                score, !string.IsNullOrEmpty(giftsInfo), giftsInfo);
            JellyServiceLocator.TraceLogManager.WriteEntry(message);
        }

        private void OnTimerUpdate()
        {
            // The compound assignment decrements the field, then Math.Max clamps it. From 1 it
            // becomes 0, which unsubscribes and starts the results animation; it never goes below
            // 0.
            _remainingSeconds = Math.Max(0, _remainingSeconds -= 1);

            if (_remainingSeconds <= 0)
            {
                UnsubscribeFromTimer();
                View.StartCalculatingResultsAnimation();
            }

            // Also runs on the tick that reaches zero, so the display ends at 0.
            View.UpdateRemainingTime(_remainingSeconds);
        }

        private void SetLeaderboardView(Tournament currentTournament)
        {
            var userAchievementKey = LoginResponseContainer.LoginResponse.Key;
            var tournamentId = currentTournament.Id;

            // This is true only the first time for this user key and tournament id. The flag is
            // saved immediately, before the leaderboard request, so a failed load still counts as
            // shown.
            var showExplanationOnStart = !SaveManager.GetHasShownTournamentPopup(userAchievementKey, tournamentId);
            SaveManager.SetHasShownTournamentPopup(userAchievementKey, tournamentId);

            if (currentTournament.IsEligibleForTournament)
            {
                TournamentsService.GetTournamentLeaderboard(currentTournament.Id)
                .Then(leaderboardResponse =>
                {
                    var leaderboardItems = GetLeaderboardItems(leaderboardResponse.Leaderboard);
                    // An empty list means no tiers, or a null leaderboard or prize list already
                    // reported through OnFailed; content then shows without leaderboard rows.
                    if (leaderboardItems.Count == 0)
                    {
                        ShowLoaderSignal.Dispatch(false);
                        View.ShowContentView(showExplanationOnStart);
                        return;
                    }

                    // The server's remaining time replaces the tournament's value used to start
                    // the countdown.
                    _remainingSeconds = leaderboardResponse.RemaningTimeInSec;
                    _leaderboardItems.Clear();
                    _leaderboardItems.AddRange(leaderboardItems);
                    ShowLeaderboardView(leaderboardItems, showExplanationOnStart);
                })
                    .Catch(OnFailed);
            }
            else
            {
                ShowLoaderSignal.Dispatch(false);
                View.HideLeaderboardView();
                // The locked view shows the minimum score needed to enter.
                View.ShowLeaderboardDisabledView(currentTournament.MinScoreForEntry);
                View.ShowContentView(showExplanationOnStart);
            }
        }

        private List<TournamentViewData> GetLeaderboardItems(TournamentLeaderboard leaderboard)
        {
            List<TournamentViewData> leaderboardItems = new List<TournamentViewData>();
            // Failures are reported through OnFailed but still return an empty list, so callers
            // only check Count.
            if (leaderboard == null)
            {
                OnFailed(new NullReferenceException("Tournament leaderboard is null"));
                return leaderboardItems;
            }

            _lastLeaderBoardPositionPrizes = leaderboard.LeaderBoardPositionPrize;

            if (_lastLeaderBoardPositionPrizes == null)
            {
                OnFailed(new NullReferenceException("Tournament leaderboard prizes is null"));
                return leaderboardItems;
            }

            // Ranks come from list order, not from any field of the positions.
            var orderedPositionData = ConvertToLeaderboardPlayers(leaderboard.Positions);

            // Each tier adds its header row, then its players. With tiers "Between 1 and 3" and
            // "GreaterThanOrEqual 4" and five positions, the rows are header A, ranks 1–3, header
            // B, ranks 4–5. A player matching two tiers appears under both.
            for (var tierId = 0; tierId < _lastLeaderBoardPositionPrizes.Count; tierId++)
            {
                var currentTier = _lastLeaderBoardPositionPrizes[tierId];

                var tournamentLeaderboardTierData = ConvertTierToLeaderboardItemView(currentTier, tierId);
                leaderboardItems.Add(tournamentLeaderboardTierData);

                var playersInCurrentTier = GetPlayersInTier(tierId, currentTier, orderedPositionData);
                leaderboardItems.AddRange(playersInCurrentTier);
            }

            return leaderboardItems;
        }

        private void ShowLeaderboardView(List<TournamentViewData> leaderboardItems, bool showExplanationOnStart)
        {
            var message = string.Format(
                "Tournament leaderboard OPENED. TournamentId={0}, LeaderboardId={1}",
                _tournamentId, _leaderboardId);
            JellyServiceLocator.TraceLogManager.WriteEntry(message);

            ShowLoaderSignal.Dispatch(false);
            View.HideLeaderboardDisabledView();
            View.ShowLeaderboardView();
            // ToList gives the view its own copy rather than the list stored in _leaderboardItems.
            View.InitializeLeaderboard(leaderboardItems.ToList());  
            View.ShowContentView(showExplanationOnStart);
        }

        private void OnViewCloseClicked()
        {
            UnsubscribeFromEvents();
            SendAnalytics();
            
            // Input is unlocked before any claim signal is dispatched.
            InputManager.UnlockInput(_inputLock);

            // This requires both the claim view state and a tournament id set by
            // SetClaimPrizeView.
            var isPlayerInClaimPrizeView = View.PopupStateType == TournamentPopupStateType.ClaimViewOpen;
            var isTournamentIdEmpty = _claimTournamentGiftSignalParam.TournamentId.IsNullOrEmpty();

            var shouldDispatchClaimPrizeSignal = isPlayerInClaimPrizeView && !isTournamentIdEmpty;

            if (shouldDispatchClaimPrizeSignal)
            {
                ClaimTournamentPrizesSignal.Dispatch(_claimTournamentGiftSignalParam);
            }

            ShowLoaderSignal.Dispatch(false);
            View.StopCalculatingResultsAnimation();
            CloseView(View);
        }

        private void SendAnalytics()
        {
            // Runs before CloseView, while the view still reports its state; a state outside these
            // three sends nothing.
            if (View.PopupStateType == TournamentPopupStateType.LeaderboardLocked
                || View.PopupStateType == TournamentPopupStateType.LeaderboardOpen)
            {
                SendLeaderboardPopupViewClosedTracelogs();
                SendLeaderboardPopupViewClosedEvent();
            }

            if (View.PopupStateType == TournamentPopupStateType.ClaimViewOpen)
            {
                SendTournamentPrizeViewClose();
            }
        }

        private void SendTournamentPrizeViewOpen(long userScore, string prizeAmountJson)
        {
            AnalyticsManager.LogPopupOpened(
                MessagePopup.PopupType.TournamentPrize,
                PopupTrigger.None,
                -1,
                string.Empty,
                prizeAmountJson,
                userScore);
        }

        private void SendTournamentPrizeViewClose()
        {
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.TournamentPrize, AnalyticsManager.ExtraData.Empty,
                PopupTrigger.None, -1, string.Empty, _tournamentGiftInformationJson, _playerScore, string.Empty);
        }

        private void SendLeaderboardPopupViewClosedTracelogs()
        {
            var message = string.Format("Tournament leaderboard CLOSED. TournamentId={0}, LeaderboardId={1}",
                _tournamentId,
                _leaderboardId);
            JellyServiceLocator.TraceLogManager.WriteEntry(message);
        }

        private void SendLeaderboardPopupViewClosedEvent()
        {
            bool isLocked = View.PopupStateType == TournamentPopupStateType.LeaderboardLocked;

            // Rank and tier name come from the last GetPlayersInTier pass, so they stay 0 and null
            // if the player was never placed in a tier.
            AnalyticsManager.LogTournamentLb(_tournamentId, _leaderboardId, PopupData.Trigger, isLocked,
                _currentPlayerRank, _currentPlayerTierName, _explanationClicksAmount);
        }

        private void OnFailed(Exception exception)
        {
            Debugger.Log(exception.Message, Debugger.LogLevelType.Error);
            CrashlyticsCustomLogsManager.LogFail(CrashlyticsCustomExceptionType.TournamentPopup,
                "FailedToLoadPopup",
                exception.Message);
            ShowLoaderSignal.Dispatch(false);
            // False here means the explanation is not auto-shown after an error.
            View.ShowContentView(false);
        }

        private IList<TournamentActionViewData> ConvertToActionViewData(
            System.Collections.ObjectModel.ReadOnlyCollection<TournamentAction> tournamentActions)
        {
            var tasksList = new List<TournamentActionViewData>();

            if (tournamentActions == null)
            {
                return tasksList;
            }

            foreach (var action in tournamentActions)
            {
                var taskViewData = TournamentActionViewData.Create(action);
                // Actions whose view data is invalid are dropped silently.
                if (!taskViewData.IsValid)
                {
                    continue;
                }

                tasksList.Add(taskViewData);
            }

            return tasksList;
        }

        private TournamentViewData ConvertPositionDataToLeaderboardItemView(
            TournamentLeaderboardPlayerData playerData, int tierId)
        {
            var leaderboardItemView = new TournamentViewData(playerData, PopupData.VisualData);

            // Matching is by SecretKey against the position's PlayerId, the same test used in
            // ConvertToLeaderboardPlayers.
            var isCurrentPlayer = CurrentPlayer.SecretKey == playerData.PositionData.PlayerId;
            leaderboardItemView.IsCurrentPlayer = isCurrentPlayer;
            leaderboardItemView.PlayerTierId = tierId;

            return leaderboardItemView;
        }

        private TournamentViewData ConvertTierToLeaderboardItemView(
            TournamentLeaderboardPositionPrize prizeTier, int tierId)
        {
            // A header row is built from empty player data and is told apart by its
            // PrizeTierViewData.
            var leaderboardItemView = new TournamentViewData(new TournamentLeaderboardPlayerData(),
                PopupData.VisualData)
            {
                PrizeTierViewData =
                    new TournamentPrizeTierViewData(tierId, prizeTier.Name, prizeTier.GiftValuablesAmount)
            };
            return leaderboardItemView;
        }

        private List<TournamentViewData> GetPlayersInTier(int tierId,
            TournamentLeaderboardPositionPrize tierData,
            List<TournamentLeaderboardPlayerData> players)
        {
            var playersInCurrentTier = new List<TournamentViewData>();

            foreach (var playerData in players)
            {
                bool isPlayerInTier = IsPlayerInTier(playerData.PlayerPosition, tierData);

                if (isPlayerInTier)
                {
                    var leaderboardItemView = ConvertPositionDataToLeaderboardItemView(playerData, tierId);
                    // Contains relies on TournamentViewData's equality, checked against the rows
                    // from the previous load.
                    bool isPlayerAlreadyExistsInList = _leaderboardItems.Contains(leaderboardItemView);
                    if (!isPlayerAlreadyExistsInList)
                    {
                        playersInCurrentTier.Add(leaderboardItemView);
                    }

                    // Recorded even when the row is skipped as a duplicate; if several tiers
                    // match, the last one processed wins.
                    if (playerData.IsCurrentPlayer)
                    {
                        _currentPlayerTierName = tierData.Name;
                        _currentPlayerRank = playerData.PlayerPosition;
                    }
                }
            }

            return playersInCurrentTier;
        }

        private bool IsPlayerInTier(int rank, TournamentLeaderboardPositionPrize prizeTier)
        {
            // Between is inclusive at both ends: with values 4 and 10, ranks 4 and 10 match and 11
            // does not. An unknown operator matches nobody.
            switch (prizeTier.PositionOperator)
            {
                case TournamentLeaderboardPositionOperator.Between:
                    return rank >= prizeTier.PositionOperatorValue1 && rank <= prizeTier.PositionOperatorValue2;
                case TournamentLeaderboardPositionOperator.Equal:
                    return rank == prizeTier.PositionOperatorValue1;
                case TournamentLeaderboardPositionOperator.GreaterThanOrEqual:
                    return rank >= prizeTier.PositionOperatorValue1;
                case TournamentLeaderboardPositionOperator.LesserThanOrEqual:
                    return rank <= prizeTier.PositionOperatorValue1;
                default:
                    return false;
            }
        }

        private List<TournamentLeaderboardPlayerData> ConvertToLeaderboardPlayers(
            List<TournamentLeaderboardPosition> positionData)
        {
            var leaderboardPlayers = new List<TournamentLeaderboardPlayerData>();

            // Index i becomes rank i + 1, so the first position is rank 1.
            for (var i = 0; i < positionData.Count; i++)
            {
                var currentPlayer = LoginResponseContainer.LoginResponse.PlayerMetaData;
                bool isCurrentPlayer = currentPlayer.SecretKey == positionData[i].PlayerId;

                var leaderboardPlayer = new TournamentLeaderboardPlayerData
                {
                    PlayerPosition = i + 1,
                    PositionData = positionData[i],
                    IsCurrentPlayer = isCurrentPlayer
                };

                leaderboardPlayers.Add(leaderboardPlayer);
            }

            return leaderboardPlayers;
        }
    }
}
