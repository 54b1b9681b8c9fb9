using System;
using System.Linq;
using Assets.Scripts.Web_Service;
using MideRel;
using Newtonsoft.Json.Linq;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.GUI.MainMenu;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Pirate quests.</summary>
	[Collection("Game")]
	public class PirateQuestTests
	{
		private readonly GameSession _session;

		public PirateQuestTests(GameSession session)
		{
			_session = session;
		}

		private JObject ServerQuest(string type)
		{
			return _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey).Quests.First(q => (string)q["Type"] == type);
		}

		private static string Text(string item, string field)
		{
			return GameSession.Find(item).transform.Find(field).GetComponent<TMPro.TextMeshProUGUI>().text;
		}

		[Fact]
		public void TheQuestsFollowPlayAndAFinishedQuestIsClaimedForItsPrize()
		{
			GameSession.WaitForWheel();
			IPirateQuestsManager quests = JellyServiceLocator.QuestsManager;
			Assert.True(Engine.RunUntil(() => quests.IsInitialized, 10f), "no quests");
			Assert.Equal((string)ServerQuest("Killer")["Name"], Text("KillerQuest", "_title"));
			JObject other = ServerQuest("Other");
			other["QuestProgress"] = (int)other["QuestGoal"] - 1;
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => quests.OtherQuest.IsCompleted, 5f), "the quest never followed the spin");
			Assert.Equal(other["QuestGoal"] + "/" + other["QuestGoal"], Text("OtherQuest", "_fillBarTextOverlay"));
			// The progress tab's claim button, shown once its bar is full, opens the quests menu, where the quest is claimed.
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("ClaimQuestButton") != null, 5f), "the progress tab offered no claim");
			Assert.True(GameSession.Tap("ClaimQuestButton", () => Menu.IsMenuOpened, 10f), "the quests menu never opened");
			int coins = SlotMachine.Instance.CoinCount;
			Assert.True(GameSession.Tap(Path(GameSession.Find("OtherQuest").transform) + "/_claimButton/ClaimButton",
				() => quests.OtherQuest.QuestId != (string)other["QuestId"], 10f), "the quest was never claimed");
			Assert.Equal(coins + (long)other["QuestReward"]["Amount"], SlotMachine.Instance.CoinCount);
			Assert.Equal(0, quests.OtherQuest.QuestProgress);
			Assert.True(GameSession.Tap("QuestsTab", () => !Menu.IsMenuOpened), "the quests menu never closed");
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All, 5f), "the claim never gave the input back");
		}

		[Fact]
		public void ASkippedQuestIsReplacedAndNoMoreSkipsAreOffered()
		{
			GameSession.WaitForWheel();
			IPirateQuestsManager quests = JellyServiceLocator.QuestsManager;
			Assert.True(Engine.RunUntil(() => quests.IsInitialized, 10f), "no quests");
			// A quest that play has finished offers its claim, not its skip: the player skips one still under way.
			var types = new (string Type, Func<PirateQuest> Quest)[] { ("Robber", () => quests.RobberQuest), ("Killer", () => quests.KillerQuest), ("Other", () => quests.OtherQuest) };
			var (type, quest) = types.First(t => Host.Scenes.Find(Path(GameSession.Find(t.Type + "Quest").transform) + "/SkipButton") != null);
			string skipped = quest().QuestId;
			// With the connection lost, the skip ends unsuccessful and the quest stays.
			ServerCommunicator communicator = JellyServiceLocator.CkmClient.ServerCommunicator;
			bool? skippedOffline = null;
			Action<PirateQuestType, bool> ended = (t, ok) => skippedOffline = ok;
			quests.EndSkipQuest += ended;
			JellyServiceLocator.CkmClient.ServerCommunicator = new SimpleRetryCommunicator(2, "http://127.0.0.1:9", 0.1f, 1f) { CoroutineService = communicator.CoroutineService };
			try
			{
				quests.SkipQuest(quest().Type);
				Assert.True(Engine.RunUntil(() => skippedOffline != null, 20f), "the skip never ended");
			}
			finally
			{
				JellyServiceLocator.CkmClient.ServerCommunicator = communicator;
				quests.EndSkipQuest -= ended;
			}
			Assert.False(skippedOffline.Value);
			Assert.Equal(skipped, quest().QuestId);
			Assert.True(GameSession.Tap("QuestsTab", () => Menu.IsMenuOpened), "the quests menu never opened");
			Assert.True(GameSession.Tap(Path(GameSession.Find(type + "Quest").transform) + "/SkipButton", () => quest().QuestId != skipped, 10f), "the quest was never skipped");
			Assert.Equal(ServerQuest(type)["QuestId"].ToString(), quest().QuestId);
			Assert.False(quests.CanSkipQuest);
			Assert.True(GameSession.Tap("QuestsTab", () => !Menu.IsMenuOpened), "the quests menu never closed");
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.All, 5f), "the skip never gave the input back");
		}

		private static MainMenuController Menu => GameSession.Find("MainMenuController").GetComponent<MainMenuController>();

		private static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
