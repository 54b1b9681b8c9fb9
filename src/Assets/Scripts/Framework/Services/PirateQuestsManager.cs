/*
 * Tracks the player's pirate quests, at most one per quest type, as reported by the CKM client,
 * and raises events as they change. Initialize clears state and requests the quest list; its
 * callback fills two lookups (by type and by id), raises Initialized, and only then subscribes to
 * the client's general response stream. SkipQuest and ClaimQuestReward send a request and remember
 * the quest type in a field; the matching response is picked up by OnBaseServerResponse and swaps
 * the old quest for the server's new one. Any response carrying player state also pushes quest
 * progress and completion events.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class PirateQuestsManager : IPirateQuestsManager, IDisposable
    {
        public event Action BeginInitialize;
        public event Action<bool> Initialized;
        public event Action<PirateQuestType> BeginSkipQuest;
        public event Action<PirateQuestType, bool> EndSkipQuest;
        public event Action<PirateQuestType> BeginClaimReward;
        public event Action<PirateQuestClaimResult> EndClaimReward;
        public event Action<PirateQuestType, int, int> QuestProgress;
        public event Action<PirateQuestType> QuestComplete;
        public event Action CanSkipStateChanged; 



        
        /// <summary>
        /// Both lookups hold the same quest objects; AddQuest, ReplaceQuest and ClearQuests each
        /// update both so they stay in step.
        /// </summary>
        private readonly IDictionary<PirateQuestType, PirateQuest> _quests;
        private readonly IDictionary<string, PirateQuest> _questsById;

        /// <summary>
        /// Set by SkipQuest only when a quest of that type exists; OnSkipQuestResponse reads it to
        /// know which quest the response replaces.
        /// </summary>
        private PirateQuestType _skipQuestType;
        /// <summary>
        /// Set by ClaimQuestReward only when a quest of that type exists;
        /// OnClaimPirateQuestResponse reads it to find the claimed quest and label the result.
        /// </summary>
        private PirateQuestType _claimQuestType;
        

        /// <summary>
        /// Always assigned together with IsInitialized, and passed as the argument of the
        /// Initialized event.
        /// </summary>
        private bool IsInitializedSuccessfully { get; set; }
        public bool IsInitialized { get; private set; }

        public bool CanSkipQuest { get; private set; }

        private CKMClient CkmClient { get; set; }

        public PirateQuest KillerQuest { get { return GetQuestByType(PirateQuestType.Killer); } }
        public PirateQuest RobberQuest { get { return GetQuestByType(PirateQuestType.Robber); } }
        public PirateQuest OtherQuest { get { return GetQuestByType(PirateQuestType.Other); } }
        /// <summary>
        /// Recounted on every read by scanning all stored quests.
        /// </summary>
        public int CompletedQuestsAmount { get { return GetCompletedQuestsAmount(); } }

        public PirateQuestsManager(CKMClient ckmClient)
        {
            _quests = new Dictionary<PirateQuestType, PirateQuest>();
            _questsById = new Dictionary<string, PirateQuest>();
            CkmClient = ckmClient;
        }
        
        /// <summary>
        /// Stops handling server responses before emptying both lookups.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeFromServerResponse();
            ClearQuests();
        }

        #region Logic
        
        /// <summary>
        /// CanSkipQuest is reset here without raising CanSkipStateChanged, so when the quests
        /// arrive SetCanSkip raises it only if the server reports false.
        /// </summary>
        public void Initialize()
        {
            ClearQuests();
            CanSkipQuest = true;
            IsInitialized = false;
            IsInitializedSuccessfully = false;
            BeginInitialize.SafeInvoke();

            CkmClient.GetPirateQuests(OnPirateQuestsReceived);
        }
        
        private void OnPirateQuestsReceived(GetPirateQuestsRespose questsResponse)
        {
            // On a missing or invalid response the manager stays uninitialized and never
            // subscribes, so skip, claim and progress responses are ignored until a later
            // Initialize succeeds.
            if (questsResponse == null || questsResponse.IsValid == false)
            {
                IsInitialized = false;
                IsInitializedSuccessfully = false;
                Initialized.SafeInvoke(IsInitializedSuccessfully);
                return;
            }
            SetCanSkip(questsResponse.CanSkip);

            foreach (PirateQuest serverQuest in questsResponse.Quests)
            {
                // Quests with no reward are dropped, and when the list repeats a type only the
                // first quest of that type is kept.
                bool isValidQuest = serverQuest.QuestReward != null;
                if (isValidQuest && QuestExists(serverQuest.Type) == false)
                {
                    AddQuest(serverQuest);
                }
            }
            
            IsInitializedSuccessfully = true;
            IsInitialized = true;
            Initialized.SafeInvoke(IsInitializedSuccessfully);
            AnalyticsManager.LogQuestInSession(_quests);
            // Subscription happens after Initialized is raised, so response handling starts only
            // once the quests are stored.
            SubscribeToBaseServerResponse();
        }

        private void SubscribeToBaseServerResponse()
        {
            // Removing before adding keeps a single subscription when Initialize succeeds more
            // than once.
            CkmClient.OnServerResponse -= OnBaseServerResponse;
            CkmClient.OnServerResponse += OnBaseServerResponse;
        }

        private void UnsubscribeFromServerResponse()
        {
            CkmClient.OnServerResponse -= OnBaseServerResponse;
        }
        
        
        /// <summary>
        /// CanSkipStateChanged fires only on an actual change, e.g. true to false, not on false to
        /// false.
        /// </summary>
        private void SetCanSkip(bool canSkip)
        {
            bool prevState = CanSkipQuest;
            CanSkipQuest = canSkip;
            if (prevState != CanSkipQuest)
            {
                CanSkipStateChanged.SafeInvoke();    
            }
            

        }

        /// <summary>
        /// BeginSkipQuest is raised even when no quest of that type exists, in which case
        /// EndSkipQuest follows at once with false.
        /// </summary>
        public void SkipQuest(PirateQuestType questType)
        {
            BeginSkipQuest.SafeInvoke(questType);
            bool found = QuestExists(questType);

            if (found == false)
            {
                EndSkipQuest.SafeInvoke(questType, false);
                return;
            }

            _skipQuestType = questType;
            
            PirateQuest quest = _quests[questType];
            // No callback is passed; the outcome is handled when a SkipPirateQuestResponse reaches
            // OnBaseServerResponse.
            CkmClient.SkipPirateQuest(quest.QuestId, null);
        }

        private void OnSkipQuestResponse(SkipPirateQuestResponse response)
        {
            // A response counts as failed unless it is valid and carries a new quest with a
            // non-empty id; on failure the stored quest is left unchanged.
            if (response == null 
                || response.IsValid == false 
                || response.NewQuest == null 
                || string.IsNullOrEmpty(response.NewQuest.QuestId))
            {
                Debugger.Log("PirateQuestManager.OnSkipQuestResponse() Invalid NewQuest data", Debugger.LogLevelType.Log);
                EndSkipQuest.SafeInvoke(_skipQuestType, false);
                return;
            }
            
            PirateQuest oldQuest = _quests[_skipQuestType];
            ReplaceQuest(oldQuest, response.NewQuest);

            // After a successful skip, skipping stays disabled until a later Initialize sets
            // CanSkipQuest from the server again.
            SetCanSkip(false);

            EndSkipQuest.SafeInvoke(_skipQuestType, true);
            AnalyticsManager.LogQuestSkiped(oldQuest.QuestId);

        }

        public void ClaimQuestReward(PirateQuestType questType)
        {
            BeginClaimReward.SafeInvoke(questType);

            bool found = QuestExists(questType);
            if (found == false)
            {
                PirateQuestClaimResult errorResult = new PirateQuestClaimResult(questType, false);
                EndClaimReward.SafeInvoke(errorResult);
                return;
            }

            _claimQuestType = questType;
            
            PirateQuest quest = _quests[questType];
            // As with skipping, the result arrives through OnBaseServerResponse rather than a
            // callback.
            CkmClient.ClaimPirateQuest(quest.QuestId, null);
        }

        private void OnClaimPirateQuestResponse(ClaimPirateQuestResponse response)
        {
            // Default failure result, sent when the response fails the same checks used for skips.
            PirateQuestClaimResult claimResult = new PirateQuestClaimResult(_claimQuestType, false);
            if (response == null 
                || response.IsValid == false 
                || response.NewQuest == null
                || string.IsNullOrEmpty(response.NewQuest.QuestId))
            {
                Debugger.Log("PirateQuestManager.OnClaimPirateQuestResponse() Invalid NewQuest data", Debugger.LogLevelType.Log);
                EndClaimReward.SafeInvoke(claimResult);
                return;
            }
            
            PirateQuest oldQuest = _quests[_claimQuestType];
            
            // Built before ReplaceQuest so the result carries the claimed quest's reward; oldQuest
            // still points at the claimed quest for the user-data update and analytics below.
            PirateQuestClaimResult result = new PirateQuestClaimResult(_claimQuestType, true, oldQuest.QuestReward);
            ReplaceQuest(oldQuest, response.NewQuest);
            UpdateUserData(oldQuest.QuestReward);
            EndClaimReward.SafeInvoke(result);
            
            AnalyticsManager.LogQuestClaimed(oldQuest.QuestId, oldQuest.QuestReward.RewardType, oldQuest.QuestReward.Amount);
        }

        /// <summary>
        /// Cash and Spin take the new totals from the client's latest player image, DailyCoin adds
        /// the claimed amount cast to int, Star refreshes the star display, and any other reward
        /// type changes nothing.
        /// </summary>
        private void UpdateUserData(PirateQuestValuableAmountData claimedValuableAmount)
        {
            switch (claimedValuableAmount.RewardType)
            {
                case RewardType.Cash:
                    GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, true, false);
                    break;

                case RewardType.Spin:
                    SpinBar.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
                    break;

                case RewardType.DailyCoin:
                    SlotMachine.Instance.AddCoins((int)claimedValuableAmount.Amount);
                    break;

                case RewardType.Star:
                    GUIManager.Instance.UpdateStars();
                    break;
            }
        }

        /// <summary>
        /// Returns null when no quest of that type is stored.
        /// </summary>
        public PirateQuest GetQuestByType(PirateQuestType type)
        {
            PirateQuest result;
            _quests.TryGetValue(type, out result);
            return result;
        }

        /// <summary>
        /// Returns null when the id is unknown.
        /// </summary>
        public PirateQuest GetQuestById(string id)
        {
            PirateQuest result;
            _questsById.TryGetValue(id, out result);
            return result;
        }

        private void ClearQuests()
        {
            _quests.Clear();
            _questsById.Clear();
        }

        private void AddQuest(PirateQuest pirateQuest)
        {
            _quests.Add(pirateQuest.Type, pirateQuest);
            _questsById.Add(pirateQuest.QuestId, pirateQuest);
        }

        /// <summary>
        /// The new quest is stored under the old quest's type, whatever its own Type is; its id
        /// replaces the old one in the id lookup.
        /// </summary>
        private void ReplaceQuest(PirateQuest oldQuest, PirateQuest newQuest)
        {
            _quests[oldQuest.Type] = newQuest;
            _questsById.Remove(oldQuest.QuestId);
            _questsById.Add(newQuest.QuestId, newQuest);
        }

        private bool QuestExists(PirateQuestType type)
        {
            return GetQuestByType(type) != null;
        }

        /// <summary>
        /// The checks are independent, so a claim or skip response that also carries player state
        /// is handled first as that response and then for progress.
        /// </summary>
        private void OnBaseServerResponse(BaseServerResponse response)
        {
            if (response is ClaimPirateQuestResponse)
            {
                OnClaimPirateQuestResponse((ClaimPirateQuestResponse)response);
            }

            if (response is SkipPirateQuestResponse)
            {
                OnSkipQuestResponse((SkipPirateQuestResponse) response);
            }

            // Responses without player state or quest status carry no progress and stop here.
            if (response.PlayerState == null || response.PlayerState.QuestsStatus == null)
            {
                return;
            }
            
            foreach (PirateQuestProgressInfo progressInfo in response.PlayerState.QuestsStatus)
            {
                MakePirateQuestProgress(progressInfo.QuestId, progressInfo.QuestProgress);
            }
        }
        
        /// <summary>
        /// Unknown ids are logged as errors and ignored; an unchanged value returns early so
        /// repeated status reports raise no events.
        /// </summary>
        private void MakePirateQuestProgress(string questId, int newProgress)
        {
            PirateQuest quest = GetQuestById(questId);
            if (quest == null)
            {
                Debugger.Log("PirateQuestsManager.MakePirateQuestProgress(): Can't find quest with ID " + questId, Debugger.LogLevelType.Error);
                return;
            }

            int prevProgress = quest.QuestProgress;
            if (prevProgress == newProgress)
            {
                return;
            }
            
            quest.QuestProgress = newProgress;
            // Arguments are the quest type, the new progress and the goal, e.g. Killer, 3, 5.
            QuestProgress.SafeInvoke(quest.Type, newProgress, quest.QuestGoal);

            // QuestComplete is raised on every progress change while the quest reports completed,
            // not only the first, e.g. for goal 5 both 5 and a later 6 raise it.
            if (quest.IsCompleted)
            {
                QuestComplete.SafeInvoke(quest.Type);
                AnalyticsManager.LogQuestFinished(quest.QuestId);
            }
            
        }

        /// <summary>
        /// Returns 0 for an empty lookup; otherwise counts quests reporting completed, e.g. two of
        /// three done gives 2.
        /// </summary>
        private int GetCompletedQuestsAmount()
        {
            if (_quests == null || _quests.Count == 0)
            {
                return 0;
            }

            int count = 0;
            foreach (PirateQuest quest in _quests.Values)
            {
                if (quest.IsCompleted)
                {
                    count++;
                }
            }
            return count;
        }
        
        #endregion
    }
}
