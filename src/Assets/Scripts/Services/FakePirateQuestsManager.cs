/*
 * Serves pirate quests from three hard-coded banks in place of a backend. Initialize starts a
 * coroutine that waits a fixed delay, draws one random quest per type from its bank into the
 * active map, then marks the manager initialized. Every server response seen on the client
 * advances each active quest by a tenth of its goal and raises progress and completion events.
 * Skipping, or claiming a completed quest, swaps in another random draw from the same bank. Draws
 * remove quests from their banks, and the banks are built only in the constructor, so each quest
 * is handed out at most once per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using MideRel.Utils;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.Framework.Services;
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class FakePirateQuestsManager : IPirateQuestsManager
    {
        private const float FAKE_INITIALIZATION_DELAY = 1.5f;
        /// <summary>
        /// Active quest per type. LoadFakeQuests fills it with Add, and skip and claim overwrite
        /// entries. Lookups, progress and the completed count read only this map, never the banks.
        /// </summary>
        private readonly IDictionary<PirateQuestType, PirateQuest> _quests = new Dictionary<PirateQuestType, PirateQuest>(); 
        private readonly IList<PirateQuest> _killerFakeQuests;
        private readonly IList<PirateQuest> _robberFakeQuests;
        /// <summary>
        /// Killer and Robber banks hold two quests each and Other holds one. After loading takes
        /// the only Other quest, every skip or claim of Other fails its draw and reports false.
        /// </summary>
        private readonly IList<PirateQuest> _otherFakeQuests;
        /// <summary>
        /// Holds the same list instances as the three bank fields, so a removal through either path
        /// is seen by both.
        /// </summary>
        private readonly IDictionary<PirateQuestType, IList<PirateQuest>> _questBanksByType;
        
        public FakePirateQuestsManager(ICoroutineService coroutineService, CKMClient ckmClient)
        {
            CoroutineService = coroutineService;
            _killerFakeQuests = BuildFakeKillerQuestsBank();
            _robberFakeQuests = BuildFakeRobberQuestsBank();
            _otherFakeQuests = BuildFakeOtherQuestsBank();
            _questBanksByType = new Dictionary<PirateQuestType, IList<PirateQuest>>();
            _questBanksByType.Add(PirateQuestType.Killer, _killerFakeQuests);
            _questBanksByType.Add(PirateQuestType.Robber, _robberFakeQuests);
            _questBanksByType.Add(PirateQuestType.Other, _otherFakeQuests);
            CkmClient = ckmClient;
        }
        
        public event Action BeginInitialize;

        public event Action<bool> Initialized;

        public event Action<PirateQuestType> BeginSkipQuest;

        public event Action<PirateQuestType, bool> EndSkipQuest;

        public event Action<PirateQuestType> BeginClaimReward;

        public event Action<PirateQuestClaimResult> EndClaimReward;

        public event Action<PirateQuestType, int, int> QuestProgress;

        public event Action<PirateQuestType> QuestComplete;
        
        public event Action CanSkipStateChanged;

        #region IPirateQuestManager implementation
        
        /// <summary>
        /// SkipQuest sets this to false. Only Initialize and OnInitialized set it back to true, so
        /// after one skip every further skip fails until the next initialization.
        /// </summary>
        public bool CanSkipQuest { get; private set; }
        
        private CKMClient CkmClient { get; set; }

        private ICoroutineService CoroutineService { get; set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Linear scan over the active quests only; returns the first match, or null if no active
        /// quest has the id.
        /// </summary>
        public PirateQuest GetQuestById(string id)
        {
            PirateQuest targetQuest = null;

            foreach (var quest in _quests.Values)
            {
                if (quest.QuestId == id)
                {
                    targetQuest = quest;
                    break;
                }
            }

            return targetQuest;
        }

        /// <summary>
        /// Only the BeginInitialize and Initialized handlers are dropped; the other events keep
        /// their subscribers. Emptying the banks makes every later draw fail.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeFromGameplayEvents();
            BeginInitialize = null;
            Initialized = null;
            _quests.Clear();
            _killerFakeQuests.Clear();
            _robberFakeQuests.Clear();
            _otherFakeQuests.Clear();
        }

        /// <summary>
        /// The map must be emptied before the coroutine runs, because LoadFakeQuests uses Add,
        /// which throws on a key that is already present. The flags are reset directly, so
        /// CanSkipStateChanged is not raised here.
        /// </summary>
        public void Initialize()
        {
            CanSkipQuest = true;
            IsInitialized = false;
            IsInitializedSuccessfully = false; 
            _quests.Clear(); 

            BeginInitialize.SafeInvoke();

            CoroutineService.StartCoroutine(LoadFakeQuests(OnInitialized));
            CanSkipQuest = true;
            SubscribeToGameplayEvents();
        }
        
        private void SubscribeToGameplayEvents()
        {
            // Removing before adding keeps a single subscription even when Initialize is called
            // more than once.
            CkmClient.OnServerResponse -= OnServerResponse;
            CkmClient.OnServerResponse += OnServerResponse;
        }

        private void UnsubscribeFromGameplayEvents()
        {
            CkmClient.OnServerResponse -= OnServerResponse;
        }

        /// <summary>
        /// The response content is ignored; any response counts as one step of progress.
        /// </summary>
        private void OnServerResponse(BaseServerResponse baseResponse)
        {
            ProgressAllQuests();
        }

        private void ProgressAllQuests()
        {
            foreach (var quest in _quests.Values)
            {
                // Integer division: a goal of 1000 gives 100 per response and a goal of 15 gives
                // 1. Goals under 10 give 0, so those quests never move. Bank quests start with
                // progress equal to goal, so the first response takes a 1000 quest to 1100.
                // Progress is not capped.
                int serverResponseProgress = quest.QuestGoal / 10;
                MakePirateQuestProgress(quest.Type, quest.QuestProgress + serverResponseProgress);
            }
        }

        public void SkipQuest(PirateQuestType questType)
        {
            // The failure is reported through EndSkipQuest alone; BeginSkipQuest is not raised.
            if (!CanSkipQuest)
            {
                EndSkipQuest.SafeInvoke(questType, false);
                return;
            }

            // Cleared before the draw, so skipping is spent even when the bank turns out empty. A
            // type with no bank throws from the dictionary indexer.
            CanSkipQuest = false;
            var questsBank = _questBanksByType[questType];
            SkipQuestInternal(questType, questsBank);
        }

        /// <summary>
        /// On success the replaced quest is dropped, not returned to its bank.
        /// </summary>
        private void SkipQuestInternal(PirateQuestType questType, IList<PirateQuest> questsBank)
        {
            BeginSkipQuest.SafeInvoke(questType);
            PirateQuest nextQuest;

            if (TryGetNextQuestFromList(out nextQuest, questsBank))
            {
                _quests[questType] = nextQuest;
                EndSkipQuest.SafeInvoke(questType, true);
            }
            else
            {
                EndSkipQuest.SafeInvoke(questType, false);
            }
        }
        
        /// <summary>
        /// Throws if the type has no active quest yet, for example before loading finishes. All
        /// three branches report the old quest's reward. Success is true only when the quest is
        /// completed and a replacement was drawn, so a completed Other quest reports false.
        /// </summary>
        public void ClaimQuestReward(PirateQuestType questType)
        {
            BeginClaimReward.SafeInvoke(questType);
            PirateQuest quest = _quests[questType];
            
            if (quest.IsCompleted)
            {
                PirateQuest nextQuest;
                var questsBank = _questBanksByType[questType];

                if (TryGetNextQuestFromList(out nextQuest, questsBank))
                {
                    _quests[questType] = nextQuest;
                    PirateQuestClaimResult result = new PirateQuestClaimResult(questType, true, quest.QuestReward);
                    EndClaimReward.SafeInvoke(result);
                }
                else
                {
                    PirateQuestClaimResult result = new PirateQuestClaimResult(questType, false, quest.QuestReward);
                    EndClaimReward.SafeInvoke(result);
                }
            }
            else
            {
                PirateQuestClaimResult result = new PirateQuestClaimResult(questType, false, quest.QuestReward);
                EndClaimReward.SafeInvoke(result);
            }
        }

        /// <summary>
        /// Each bank quest starts with QuestProgress equal to QuestGoal.
        /// </summary>
        private IList<PirateQuest> BuildFakeKillerQuestsBank()
        {
            return new List<PirateQuest>()
            {
                new PirateQuest()
                {
                    QuestId = "1",
                    Description = "Killer 1 Description",
                    Name = "Killer 1",
                    QuestGoal = 1000,
                    QuestProgress = 1000,
                    Type = PirateQuestType.Killer,
                    QuestReward = new PirateQuestValuableAmountData
                    {
                        RewardType = RewardType.Cash,
                        Amount = 100
                    }
                },
                new PirateQuest()
                {
                    QuestId = "2",
                    Description = "Killer 2 Description",
                    Name = "Killer 2",
                    QuestGoal = 1500,
                    QuestProgress = 1500,
                    Type = PirateQuestType.Killer,
                    QuestReward = new PirateQuestValuableAmountData
                    {
                        RewardType = RewardType.Cash,
                        Amount = 200
                    }
                }
            };
        }

        private IList<PirateQuest> BuildFakeRobberQuestsBank()
        {
            return new List<PirateQuest>()
            {
                new PirateQuest()
                {
                    QuestId = "3",
                    Description = "Robber 1 Description",
                    Name = "Robber 1",
                    QuestGoal = 1000,
                    QuestProgress = 1000,
                    Type = PirateQuestType.Robber,
                    QuestReward = new PirateQuestValuableAmountData
                    {
                        RewardType = RewardType.Spin,
                        Amount = 100
                    }
                },
                new PirateQuest()
                {
                    QuestId = "4",
                    Description = "Robber 2 Description",
                    Name = "Robber 2",
                    QuestGoal = 1000,
                    QuestProgress = 1000,
                    Type = PirateQuestType.Robber,
                    QuestReward = new PirateQuestValuableAmountData
                    {
                        RewardType = RewardType.Spin,
                        Amount = 100
                    }
                }
            };
        }
        
        private IList<PirateQuest> BuildFakeOtherQuestsBank()
        {
            return new List<PirateQuest>()
            {
                new PirateQuest()
                {
                    QuestId = "5",
                    Description = "Other 5 Description",
                    Name = "Other 5",
                    QuestGoal = 1000,
                    QuestProgress = 1000,
                    Type = PirateQuestType.Other,
                    QuestReward = new PirateQuestValuableAmountData
                    {
                        RewardType = RewardType.DailyCoin,
                        Amount = 100
                    }
                }
            };
        }

        /// <summary>
        /// Runs as the LoadFakeQuests callback, after the quests are stored, so Initialized
        /// subscribers can already read them.
        /// </summary>
        private void OnInitialized()
        {
            IsInitialized = true;
            IsInitializedSuccessfully = true;
            Initialized.SafeInvoke(IsInitializedSuccessfully);
            
            SetCanSkip(true);
        }
        
        /// <summary>
        /// Raises CanSkipStateChanged only on an actual change; setting true when it is already
        /// true stays silent.
        /// </summary>
        private void SetCanSkip(bool canSkip)
        {
            bool oldState = CanSkipQuest;
            CanSkipQuest = canSkip;

            if (oldState != CanSkipQuest)
            {
                CanSkipStateChanged.SafeInvoke();
            }
        }


        private IEnumerator LoadFakeQuests(Action callback)
        {
            // WaitForSeconds uses scaled game time, so a time scale of zero stalls initialization.
            yield return new WaitForSeconds(FAKE_INITIALIZATION_DELAY);

            PirateQuest killerQuest;
            // If the bank is empty, the draw fails and null is stored for that type.
            TryGetNextQuestFromList(out killerQuest, _killerFakeQuests);
            _quests.Add(PirateQuestType.Killer, killerQuest);

            PirateQuest robberQuest;
            TryGetNextQuestFromList(out robberQuest, _robberFakeQuests);
            _quests.Add(PirateQuestType.Robber, robberQuest);

            PirateQuest otherQuest;
            TryGetNextQuestFromList(out otherQuest, _otherFakeQuests);
            _quests.Add(PirateQuestType.Other, otherQuest);

            callback.SafeInvoke();
        }

        /// <summary>
        /// Returns null when the type has no active quest, which is the case until LoadFakeQuests
        /// has run.
        /// </summary>
        public PirateQuest GetQuestByType(PirateQuestType type)
        {
            PirateQuest quest;
            _quests.TryGetValue(type, out quest);
            return quest;
        }
        
        private bool TryGetNextQuestFromList(out PirateQuest quest, IList<PirateQuest> targetList)
        {
            if (targetList.Count <= 0)
            {
                quest = null;
                return false;
            }

            
            // The integer overload of Random.Range excludes its maximum, so with Count 2 the index
            // is 0 or 1.
            int randIndex = UnityEngine.Random.Range(0, targetList.Count);
            quest = targetList[randIndex];
            // The drawn quest is removed so it cannot be drawn again from this bank.
            targetList.RemoveAt(randIndex);
            
            return true;
        }
        
        private void MakePirateQuestProgress(PirateQuestType type, int newProgress)
        {
            PirateQuest targetQuest = GetQuestByType(type);
            targetQuest.QuestProgress = newProgress;
            // Raised with the new progress and the goal on every call, even if the value did not
            // change.
            QuestProgress.SafeInvoke(type, newProgress, targetQuest.QuestGoal);
            
            if (targetQuest.QuestProgress >= targetQuest.QuestGoal)
            {
                // Fires on every call while progress is at or above the goal, not just when the
                // goal is first reached. Quests that start at their goal therefore complete again
                // on each response.
                QuestComplete.SafeInvoke(targetQuest.Type);
            }
        }

        /// <summary>
        /// Counts the active quests that report IsCompleted, so the result is between 0 and the
        /// number of loaded types.
        /// </summary>
        private int GetCompletedQuestsAmount()
        {
            if (_quests == null || _quests.Count == 0)
            {
                return 0;
            }

            int result = 0;
            
            foreach (var quest in _quests.Values)
            {
                if (quest.IsCompleted)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Set true only by OnInitialized and passed as the Initialized argument, so subscribers
        /// always receive true.
        /// </summary>
        private bool IsInitializedSuccessfully { get; set; }
        #endregion

        /// <summary>
        /// These three properties are null until loading finishes or when that type's draw failed.
        /// </summary>
        public PirateQuest KillerQuest { get { return GetQuestByType(PirateQuestType.Killer); } }
        public PirateQuest RobberQuest { get { return GetQuestByType(PirateQuestType.Robber); } }
        public PirateQuest OtherQuest { get { return GetQuestByType(PirateQuestType.Other); } }
        public int CompletedQuestsAmount { get { return GetCompletedQuestsAmount(); } }
    }
}
