using System;
using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public interface IPirateQuestsManager : IDisposable
    {
        event Action<bool> Initialized;
        event Action<PirateQuestType, bool> EndSkipQuest;
        event Action<PirateQuestClaimResult> EndClaimReward;
        event Action<PirateQuestType, int, int> QuestProgress;
        event Action<PirateQuestType> QuestComplete;

        bool IsInitialized { get; }
        bool CanSkipQuest { get; }
        PirateQuest KillerQuest { get; }
        PirateQuest RobberQuest { get; }
        PirateQuest OtherQuest { get; }
        int CompletedQuestsAmount { get; }

        void Initialize();
        void SkipQuest(PirateQuestType questType);
        void ClaimQuestReward(PirateQuestType questType);
    }
}
