using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using MideRel;
using PirateKings.GUI.MainMenu;
using PirateKings.StandIn.Server;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Facebook connect and disconnect, the pirate name, gifts, the fourth shield, mates, share and
	/// the leaderboard, tapped as the host taps them. The other players are the ones the server keeps; what they do (a request,
	/// a gift) is set on the server.</summary>
	[Collection("Game")]
	public class FriendsTests
	{
		private readonly GameSession _session;

		public FriendsTests(GameSession session)
		{
			_session = session;
		}

		private Pirate Me => _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);

		private Pirate Rival(string name) => _session.Server.Find(p => p.IsRival && p.Name == name);

		/// <summary>Makes the rival the player's mate on the server and loads the mates in play.</summary>
		private void Befriend(Pirate mate)
		{
			Me.Friends.Add(mate.Id);
			mate.Friends.Add(Me.Id);
			Me.FriendsStamp = mate.FriendsStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			JellyServiceLocator.FriendsManager.LoadFriends();
		}

		private static bool Shown(string name) => Host.Scenes.Find(name) != null;

		private static string Text(string name) => Host.Scenes.Find(name)?.GetComponent<TextMeshProUGUI>()?.text;

		/// <summary>Taps as the host does and runs frames until the condition holds, then a little more, as a player's next tap
		/// comes: a view shown joins its context at its first frame.</summary>
		private static bool Tap(string name, Func<bool> until, float timeoutSeconds = 20f)
		{
			bool held = GameSession.Tap(name, until, timeoutSeconds);
			Engine.Run(0.3f);
			return held;
		}

		/// <summary>The active list row whose label of that name shows the text.</summary>
		private static Transform Row(string label, string text)
		{
			GameObject shown = Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && go.name == label
				&& (go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text) == text);
			return shown?.transform.parent;
		}

		private static bool TapIn(Transform row, string button, Func<bool> until)
		{
			Assert.True(row != null, "no such row");
			Pointer.Tap(row.Find(button).gameObject);
			bool held = Engine.RunUntil(until, 20f);
			Engine.Run(0.3f);
			return held;
		}

		private static void OpenSideMenu()
		{
			GameSession.WaitForWheel();
			var menu = GameSession.Find("MainMenuController").GetComponent<MainMenuController>();
			Assert.True(Tap("SideMenuTab", () => menu.IsMenuOpened && menu.CurrentState == MainMenuState.SideMenuOpened), "the side menu never opened");
			Engine.Run(0.5f);
		}

		private static void CloseWoodBar()
		{
			// On a page under another (the mates to send a gift to, with mates left), the ribbon goes back a page first.
			Func<bool> closed = () => !JellyServiceLocator.TopWoodBar.IsOpen && JellyServiceLocator.TopWoodBar.ViewState == PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarViewState.Closed;
			Assert.True(Tap("WoodBarRibbonButton", closed, 5f) || Tap("WoodBarRibbonButton", closed), "the top wood bar never closed");
		}

		private static void Type(string field, string text)
		{
			Pointer.Tap(Host.Scenes.Find(field));
			Pointer.Type(text);
			Engine.Run(0.2f);
		}

		/// <summary>The share sheet's messages while the action runs.</summary>
		private static List<string> Shared(Action action)
		{
			var shared = new List<string>();
			Application.LogCallback log = (message, trace, type) =>
			{
				if (message.StartsWith("ShareGame: Android share sheet"))
					shared.Add(message);
			};
			Application.logMessageReceived += log;
			try
			{
				action();
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
			return shared;
		}

		private static void Relogin(Func<bool> loggedIn)
		{
			Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 3 && Shown("MainMenuView") && loggedIn(), 60f), "the game never came back");
			GameSession.WaitForWheel();
			PromotionTests.ClosePromotions();
		}

		[Fact]
		public void FacebookConnectCancelledPlaysOnWithoutItSignedInPaysTheBonusAndIsKeptForTheNextStartAndDisconnectReturnsToTheDeviceLogin()
		{
			Pirate me = Me;
			long cash = me.Cash;
			try
			{
				// Cancelled: the prelogin offers the connect again; the player cancels and plays on as the same device player.
				OpenSideMenu();
				Assert.True(Tap("SettingsButton", () => Shown("ConnectFacebookButton")));
				Assert.True(Tap("ConnectFacebookButton", () => Shown("PopupFbConnectFailMobile(Clone)"), 60f), "no connect-failed popup");
				Assert.Null(me.FbId);
				Assert.Equal(cash, me.Cash);
				Assert.True(Tap("CancelButton", () => Shown("PlayButton")));
				Assert.True(Tap("PlayButton", () => Engine.ActiveScene == 3, 60f), "play did not log in without Facebook");
				Relogin(() => !LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
				Assert.Equal(me.Key, JellyServiceLocator.CkmClient.SecretKey);

				// Signed in: the same player logs in with the Facebook id and gets the connect bonus.
				FB.StandInUserId = "1001";
				cash = me.Cash;
				OpenSideMenu();
				Assert.True(Tap("SettingsButton", () => Shown("ConnectFacebookButton")));
				Pointer.Tap(Host.Scenes.Find("ConnectFacebookButton"));
				Relogin(() => LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
				Assert.Equal(me.Key, JellyServiceLocator.CkmClient.SecretKey);
				Assert.Equal("1001", me.FbId);
				Assert.Equal(cash + LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus, JellyServiceLocator.CkmClient.LatestPlayerImage.Cash);

				// Disconnect: the popup confirms, Facebook signs out and the device login is offered again.
				Disconnect();

				// Connected at the prelogin: the prelogin, when it comes again, logs in with Facebook without a touch.
				Assert.True(Tap("FacebookButton", () => Engine.ActiveScene == 3, 60f), "the prelogin's Facebook sign-in did not log in");
				Relogin(() => LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
				Application.LoadLevel(1);
				Assert.True(Engine.RunUntil(() => Engine.ActiveScene == 1, 10f));
				Relogin(() => LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
				Disconnect();
			}
			finally
			{
				FB.StandInUserId = null;
			}
			// The session's player goes on as a device player: the server forgets the link.
			me.FbId = null;
			Assert.True(Tap("PlayButton", () => Engine.ActiveScene == 3));
			Relogin(() => !LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
		}

		private static void Disconnect()
		{
			OpenSideMenu();
			Assert.True(Tap("SettingsButton", () => Shown("DisconnectFacebookButton")));
			Assert.True(Tap("DisconnectFacebookButton", () => Shown("ConfirmDisconnectButton")));
			Assert.True(Tap("ConfirmDisconnectButton", () => Shown("PlayButton"), 30f), "the device login was not offered");
			Assert.False(FB.IsLoggedIn);
		}

		[Fact]
		public void TheEnteredNamesAreStoredAndShownAndATooShortOneCannotBeSaved()
		{
			GameSession.WaitForWheel();
			Assert.True(Tap("EditNameButton", () => Shown("NameInput")));
			Type("NameInput", "Al");
			Assert.False(Shown("SaveNameButton"));
			Type("NameInput", "ice");
			Assert.True(Tap("SaveNameButton", () => Me.Name == "Alice" && !Shown("NameInput")), "the name was not stored");
			Assert.Equal("Alice", GameSession.Find("MainMenuController").transform.Find("_firstPageController/_playerNameText").GetComponent<TextMeshProUGUI>().text);
			// A second name in the same session is saved too.
			Assert.True(Tap("EditNameButton", () => Shown("NameInput")));
			Type("NameInput", "Bo");
			Assert.True(Tap("SaveNameButton", () => Me.Name == "AliceBo" && !Shown("NameInput")), "the second name was not stored");
		}

		[Fact]
		public void AMateIsFoundByCodeAskedApprovedSearchedAndRemovedAndAWrongCodeSaysSo()
		{
			Pirate asked = Rival("Calico Jack"), approved = Rival("Red Legs"), declined = Rival("Long Ben"), other = Rival("Anne Bonny");
			Befriend(other);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.FriendsManager.GetFriendBySecretKey(other.Id) != null, 10f), "the mate never loaded");
			int mates = Me.Friends.Count;
			OpenSideMenu();
			Assert.True(Tap("InviteFriendsButton", () => Shown("AddFriendByCodeButton")), "no invite popup");
			Assert.Equal(Me.Code.Insert(4, "-"), Text("MyCode"));
			Assert.True(Tap("AddFriendByCodeButton", () => Shown("FriendCodeInput")));
			Type("FriendCodeInput", "00000000");
			Assert.True(Tap("SearchCodeButton", () => Text("CodeError") == "No such code, try again."));
			Assert.True(Tap("CloseCodeButton", () => !Shown("FriendCodeInput")));
			Assert.True(Tap("AddFriendByCodeButton", () => Shown("FriendCodeInput")));
			Type("FriendCodeInput", asked.Code);
			Assert.True(Tap("SearchCodeButton", () => Text("FoundPlayerName") == asked.Name));
			Assert.True(Tap("SendRequestButton", () => asked.Requests.ContainsKey(Me.Id)), "the request never reached the other player");
			Assert.True(Tap("CloseInviteButton", () => !Shown("AddFriendByCodeButton")));

			// Two players ask this one: the mates view opens on the requests; one is approved, the other declined.
			Me.Requests[approved.Id] = DateTime.UtcNow;
			Me.Requests[declined.Id] = DateTime.UtcNow;
			Me.NewRequests = true;
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			Assert.True(Tap("MatesButton", () => JellyServiceLocator.TopWoodBar.IsOpen), "the mates never opened");
			Assert.True(Tap("WoodBarRightButton", () => Text("RequestName") != null), "no requests listed");
			Assert.True(TapIn(Row("RequestName", approved.Name), "AnswerButtons/AyeButton", () => Me.Friends.Contains(approved.Id)), "the approval never reached the server");
			Assert.True(TapIn(Row("RequestName", declined.Name), "AnswerButtons/NayButton", () => Me.Requests.Count == 0), "the decline never reached the server");
			Assert.DoesNotContain(declined.Id, Me.Friends);

			// The mates list holds the approved mate; part of the name typed into the search lists that mate alone, who is removed.
			Assert.True(Tap("WoodBarLeftButton", () => Row("MateName", approved.Name) != null && Row("MateName", other.Name) != null), "the mates are not listed");
			Type("SearchMatesInput", approved.Name.Substring(0, 3).ToLowerInvariant());
			Assert.True(Engine.RunUntil(() => Engine.Objects.Where(go => go.activeInHierarchy && go.name == "MateName").Select(go => go.GetComponent<TextMeshProUGUI>().text)
				.SequenceEqual(new[] { approved.Name }), 5f), "the search did not list the mate alone");
			Assert.True(TapIn(Row("MateName", approved.Name), "RemoveMateButton", () => Shown("RemoveYesButton")));
			Assert.True(Tap("RemoveYesButton", () => Me.Friends.Count == mates && JellyServiceLocator.FriendsManager.GetFriendBySecretKey(approved.Id) == null && Row("MateName", approved.Name) == null), "the mate was not removed");
			CloseWoodBar();
		}

		[Fact]
		public void AGiftFromAMateIsClaimedAndAGiftBoxIsSentToAMate()
		{
			Pirate mate = Rival("Anne Bonny");
			Me.Friends.Add(mate.Id);
			mate.Friends.Add(Me.Id);
			Me.FriendsStamp = mate.FriendsStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Me.Gifts.Add(new Gift { From = mate.Id, Valuables = new Newtonsoft.Json.Linq.JArray(new Newtonsoft.Json.Linq.JObject { ["Valuable"] = "Cash", ["Amount"] = 70000 }) });
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			// The gift came while the player was away: the next login (this session ended) tells of a new gift.
			GameSession.WaitForWheel();
			Me.Session = "another device";
			JellyServiceLocator.FriendsManager.LoadFriends();
			Assert.True(Engine.RunUntil(() => Shown("SessionExpiredPopup"), 10f), "no session-expired popup");
			GameSession.WaitForWheel();
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.FriendsManager.GetFriendBySecretKey(mate.Id) != null, 10f), "the mate never loaded");

			// Claim: the gifts open on the new gift, listed once; its claim adds its cash.
			long cash = JellyServiceLocator.CkmClient.LatestPlayerImage.Cash;
			Assert.True(Tap("GiftsButton", () => JellyServiceLocator.TopWoodBar.IsOpen), "the gifts never opened");
			Assert.True(Tap("WoodBarRightButton", () => Row("GiftAmount", "70K") != null), "the gift was not listed");
			Engine.Run(1f);
			Assert.Single(Engine.Objects, go => go.activeInHierarchy && go.name == "GiftAmount"
				&& (go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text) == "70K");
			Assert.True(TapIn(Row("GiftAmount", "70K"), "ClaimGiftButton", () => JellyServiceLocator.CkmClient.LatestPlayerImage.Cash == cash + 70000), "the claimed cash was not added");
			Gift claimed = Me.Gifts.Single(g => g.From == mate.Id);
			Assert.True(claimed.Claimed);

			// Send: a gift box to the mate, who receives it.
			Assert.True(Tap("WoodBarLeftButton", () => Shown("GiftBox1")));
			Assert.True(Tap("GiftBox2", () => Row("GiftFriendName", mate.Name) != null), "the mate is not offered");
			Assert.True(TapIn(Row("GiftFriendName", mate.Name), "SelectFriendButton", () => Host.Scenes.Find("SendGiftsButton").GetComponent<UnityEngine.UI.Button>().interactable));
			Assert.True(Tap("SendGiftsButton", () => mate.Gifts.Any(g => g.From == Me.Id && (string)g.Valuables[0]["Valuable"] == "Spins")), "the mate never received the gift");
			Engine.Run(2f);
			CloseWoodBar();

			// Every gift claimed (the rest on another device), the next list is empty, and the game holds none of them.
			Me.Gifts.ForEach(g => g.Claimed = true);
			List<Web_Service.ServerObjects.DataObjects.GiftData> listed = null;
			JellyServiceLocator.GiftManager.GetUserGifts(gifts => listed = gifts);
			Assert.True(Engine.RunUntil(() => listed != null, 10f));
			Assert.Empty(listed);
			Assert.False(JellyServiceLocator.GiftManager.TryGetGiftData(claimed.Id, out _));
			Assert.False(JellyServiceLocator.GiftManager.HasUnclaimedGifts);
		}

		[Fact]
		public void AShieldWonAtTheMostShieldsIsSentToAMate()
		{
			Pirate mate = Rival("Blackbeard");
			Befriend(mate);
			// The player holds the most shields: the first shield won shows them, the next one is a fourth.
			Me.Shields = Economy.MaxShields;
			Me.Spins = Math.Max(Me.Spins, 2);
			var wheel = (Wheel)JellySingletonHolder<IWheel, Wheel>.Instance;
			wheel.Cheat = AttackTests.ShieldSlot;
			foreach (int spin in new[] { 1, 2 })
			{
				int spins = Me.TotalSpins;
				for (int tap = 0; tap < 5 && Me.TotalSpins == spins; tap++)
				{
					// A tap that the wheel does not take (a call under way) is tapped again, as a player does.
					GameSession.WaitForWheel();
					Pointer.Tap(Host.Scenes.Find("GameplayContext/Button"));
					Engine.RunUntil(() => Me.TotalSpins > spins, 6f);
				}
				Assert.True(Engine.RunUntil(() => Me.TotalSpins > spins && !wheel.IsSpinning, 30f), "the spin never ended");
			}
			wheel.Cheat = -1;
			int fourthShields = Me.FourthShields;
			Assert.True(Engine.RunUntil(() => Shown("ShieldTabBackground"), 20f), "no fourth shield tab");
			// The most shields reported once more while the tab shows: the tab stays one, and so does its hold on the input.
			JellyServiceLocator.GameplayEventBus.ReportShieldAtMax();
			Assert.True(Tap("SendShieldTabButton", () => Row("ShieldFriendName", mate.Name) != null), "no mates to send the shield to");
			Assert.True(TapIn(Row("ShieldFriendName", mate.Name), "ShieldFriendButton", () => Host.Scenes.Find("SendShieldButton").GetComponent<UnityEngine.UI.Button>().interactable));
			Assert.True(Tap("SendShieldButton", () => mate.Gifts.Any(g => g.From == Me.Id && (string)g.Valuables[0]["Valuable"] == "Shield")), "the shield never reached the mate");
			Assert.Equal(fourthShields - 1, Me.FourthShields);
			Assert.True(Engine.RunUntil(() => !Shown("SendShieldButton"), 20f), "the popup stayed open");
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == PirateKings.Input.InputMode.All, 10f), "the input was never given back");
		}

		[Fact]
		public void TheGameAndThePlayersCodeAreSharedThroughTheShareSheet()
		{
			GameSession.WaitForWheel();
			string title = JellyServiceLocator.LanguageManager.ShareGameLocalizedData.PromoPopupTitle;
			Assert.Contains(Shared(() => Tap("ShareGameButton", () => false, 2f)), m => m.Contains("[" + title + "]") && m.EndsWith("/invite/" + Me.Code));
			OpenSideMenu();
			Assert.True(Tap("InviteFriendsButton", () => Shown("ShareMyCodeButton")), "no invite popup");
			Assert.Contains(Shared(() => Tap("ShareMyCodeButton", () => false, 2f)), m => m.Contains("invite/" + Me.Code));
			Assert.True(Tap("CloseInviteButton", () => !Shown("ShareMyCodeButton")));
		}

		[Fact]
		public void TheLeaderboardShowsTheMatesBoardThenTheGlobalBoardWithThePlayersPlace()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			OpenSideMenu();
			Assert.True(Tap("LeaderboardsButton", () => Text("LeaderboardTitle") == "Top Friends" && Shown("AddMatiesButton")), "no mates board");
			Assert.True(Tap("WoodBarLeftButton", () => Text("LeaderboardTitle") == "Top Pirates"), "no global board");
			var rows = Host.Scenes.Find("LeaderboardItems").transform.Find("_itemsContainer").GetComponentsInChildren<PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard.LeaderBoardItem>()
				.Select(item => (name: item.transform.Find("_playerName").GetComponent<TextMeshProUGUI>().text, place: item.transform.Find("_indexText").GetComponent<TextMeshProUGUI>().text)).ToList();
			Assert.Contains(rows, row => row.name == "Blackbeard");
			Assert.Contains(rows, row => row.name == Me.Name && row.place == (rows.FindIndex(r => r.name == Me.Name) + 1).ToString());
			// A row shows that player's island (ViewPlayerIslandRequest); the island name's back button returns to the wheel.
			Pirate blackbeard = Rival("Blackbeard");
			Assert.True(TapIn(Row("_playerName", "Blackbeard"), "LeaderboardItemButton", () => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland && IslandNameView.Instance.IsOpen), "Blackbeard's island never showed");
			Assert.Equal(blackbeard.Level, IslandManager.Instance.AttackIsland.IslandObject.Level);
			Assert.Equal("Blackbeard", IslandNameView.Instance.NameText.text);
			Assert.True(GameSession.Tap("BackButton", () => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel), "back never returned");
			CloseWoodBar();
		}
	}
}
