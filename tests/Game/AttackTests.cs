using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using MideRel;
using Newtonsoft.Json.Linq;
using PirateKings.Input;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>The attack, and the shields: the wheel's shield and a shield that blocks an attack, the player's or another's.</summary>
	[Collection("Game")]
	public class AttackTests
	{
		private const int AttackSlot = 1;
		internal const int ShieldSlot = 3;
		internal static readonly string[] Buttons = { "Building", "Animal", "Ship", "Nature", "Treasure" };
		private readonly GameSession _session;

		public AttackTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void ATapOnAnItemOfTheTargetsIslandDamagesItAndThePopupAndCashFollowTheServersAnswer()
		{
			Pirate target = SpinToAttack(0);
			int item = Enumerable.Range(0, Buttons.Length).First(i => Shown(Buttons[i]) && !target.Damaged[i]);
			Pirate me = Me();
			long cash = me.Cash;

			GameObject popup = TapAndWaitForTheResult(item);

			Assert.True(target.Damaged[item]);
			Assert.Equal(target.Name, Text(popup, "_messageText"));
			Assert.Equal(JellyServiceLocator.CkmClient.LatestPlayerImage.Cash, me.Cash);
			Assert.True(me.Cash > cash);
			Assert.Equal(new[] { "Building", "Animals", "Ships", "Nature", "Artifacts" }[item] + " damaged!", Text(popup, "_whatWasDamagedMessageText"));
			Assert.Equal(me.Cash.ToString("N0"), GameSession.Find("TopMenuCash").GetComponent<exSpriteFont>().text);
			WaitForWheel();
		}

		[Fact]
		public void TheAttackMenusRevengeTargetLoadsTheAttackersIslandAndTheAttackHitsThem()
		{
			Pirate me = Me();
			Pirate attacker = _session.Server.Find(p => p.IsRival && p.Items.Any(level => level > 0));
			me.Revenge.Clear();
			me.Revenge.Add(attacker.Id);
			SpinToAttack(0);
			attacker.Shields = 0;

			Assert.True(GameSession.Tap("RevengeTarget1", () => AttackManager.Instance.CurrentTarget.SecretKey == attacker.Id && Buttons.Any(Shown)
				&& JellyServiceLocator.InputManager.CurrentInputMode == InputMode.GuiOnly), "the attacker's island never loaded");
			int item = Enumerable.Range(0, Buttons.Length).First(i => Shown(Buttons[i]) && !attacker.Damaged[i]);
			GameObject popup = TapAndWaitForTheResult(item);

			Assert.True(attacker.Damaged[item]);
			Assert.Equal(attacker.Name, Text(popup, "_messageText"));
			WaitForWheel();
		}

		[Fact]
		public void TheAttackMenuListsAMateLoadedInPlayWhoseIslandTheAttackHits()
		{
			Pirate me = Me();
			Pirate mate = _session.Server.Find(p => p.IsRival && p.Name == "Anne Bonny");
			me.Friends.Add(mate.Id);
			mate.Friends.Add(me.Id);
			me.FriendsStamp = mate.FriendsStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			JellyServiceLocator.FriendsManager.LoadFriends();
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.FriendsManager.GetFriendBySecretKey(mate.Id) != null, 10f), "the mate never loaded");
			SpinToAttack(0);
			mate.Shields = 0;

			GameObject target = Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && go.name.StartsWith("FriendTarget") && go.GetComponent<UnityEngine.UI.Text>().text == mate.Name);
			Assert.True(target != null, "the mate is not in the attack menu");
			Pointer.Tap(target);
			// The random target may be the mate too: the mate's own target comes once the island is loaded.
			Assert.True(Engine.RunUntil(() => AttackManager.Instance.CurrentTarget.PlayerType == SimplePlayer.SimplePlayerType.Friend
				&& AttackManager.Instance.CurrentTarget.SecretKey == mate.Id && Buttons.Any(Shown) && JellyServiceLocator.InputManager.CurrentInputMode == InputMode.GuiOnly, 30f), "the mate's island never loaded");
			int item = Enumerable.Range(0, Buttons.Length).First(i => Shown(Buttons[i]) && !mate.Damaged[i]);
			TapAndWaitForTheResult(item);

			Assert.True(mate.Damaged[item]);
			WaitForWheel();
		}

		[Fact]
		public void AnAttackOnAShieldedTargetIsBlockedAndTakesItsShield()
		{
			Pirate target = SpinToAttack(1);
			int item = Enumerable.Range(0, Buttons.Length).First(i => Shown(Buttons[i]));
			bool damaged = target.Damaged[item];

			GameObject popup = TapAndWaitForTheResult(item);

			Assert.Equal(0, target.Shields);
			Assert.Equal(damaged, target.Damaged[item]);
			Assert.Equal("Blocked by a shield!", Text(popup, "_whatWasDamagedMessageText"));
			WaitForWheel();
		}

		[Fact]
		public void AShieldSegmentAddsAShieldToTheHudUpToTheLimit()
		{
			WaitForWheel();
			Me().Shields = 2;
			for (int spin = 0; spin < 2; spin++)
			{
				GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), ShieldSlot);
				WaitForWheel();
				Assert.Equal(3, Me().Shields);
				Assert.Equal(3, JellyServiceLocator.CkmClient.LatestPlayerImage.Shields);
				Assert.Equal(new[] { true, true, true }, new[] { "Shield1", "Shield2", "Shield3" }.Select(name => Host.Scenes.Find(name) != null));
			}
			// The shield won beyond the limit is a fourth, offered to a mate: the player passes it by.
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("ShieldTabBackground") != null, 20f), "no fourth shield tab");
			Assert.True(GameSession.Tap("ShieldTabBackground", () => Host.Scenes.Find("ShieldTabBackground") == null), "the fourth shield tab stayed");
		}

		[Fact]
		public void AnAttackByAnotherPlayerTakesTheHudsShieldFirst()
		{
			WaitForWheel();
			Pirate me = Me();
			if (me.Shields == 0)
			{
				GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), ShieldSlot);
				WaitForWheel();
			}
			int shields = me.Shields;
			// A random attack aims at an island with something built: the player's holds a building, as after a first purchase.
			me.Items[0] = Math.Max(1, me.Items[0]);
			using var other = new HttpClient();
			JObject login = Post(other, "v5.0/login", new JObject { ["GameVersion"] = int.MaxValue, ["UDID"] = Guid.NewGuid().ToString("N") });
			var keys = new JObject { ["secretKey"] = login["Key"], ["sessionToken"] = login["SessionToken"] };
			while ((string)Post(other, "v5.0/spin/wheel", new JObject(keys) { ["Multiplier"] = 1, ["ExpectedResult"] = AttackSlot })["RandomAttackTarget"]["SecretKey"] != me.Id)
			{
			}
			Post(other, "v3.2/attack/random", new JObject(keys) { ["ItemType"] = "Ships" });
			Assert.Equal(shields - 1, me.Shields);

			// The player's next call brings the news of the attack.
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), GameSession.CashSlot);
			Assert.True(Engine.RunUntil(() => Host.Scenes.Find("_attackedByPopup") != null, 10f), "the attack was never shown");
			Assert.True(Host.Scenes.Find("_attackedByPopup").transform.Find("_shieldIcon").gameObject.activeSelf);
			Assert.Equal(me.Shields, GameManager.Instance.Shields);
			Assert.Equal(me.Shields, new[] { "Shield1", "Shield2", "Shield3" }.Count(name => Host.Scenes.Find(name) != null));
		}

		/// <summary>Waits for the wheel and for the spin button's end of the spin, a frame after the wheel's.</summary>
		private static void WaitForWheel()
		{
			GameSession.WaitForWheel();
			Assert.True(Engine.RunUntil(() => !Host.Scenes.Find("GameplayContext/Button").GetComponent<Button>().IsSpinning, 5f));
		}

		private Pirate Me()
		{
			return _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
		}

		/// <summary>Spins until the attack and waits for its buttons, the target's shields set as the test needs.</summary>
		internal Pirate SpinToAttack(int shields)
		{
			WaitForWheel();
			GameSession.Spin(Host.Scenes.Find("GameplayContext/Button"), AttackSlot);
			Assert.True(Engine.RunUntil(() => JellyServiceLocator.InputManager.CurrentInputMode == InputMode.GuiOnly && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Attack
				&& Buttons.Any(Shown) && Buttons.All(button => Shown(button) || Host.Scenes.Find(button + "AttackButton") == null), 30f), "no attack buttons");
			Pirate target = _session.Server.Find(p => p.Id == AttackManager.Instance.CurrentTarget.SecretKey);
			target.Shields = shields;
			return target;
		}

		/// <summary>The item's attack button has grown to its size: the player sees it.</summary>
		private static bool Shown(string button)
		{
			GameObject attackButton = Host.Scenes.Find(button + "AttackButton");
			return attackButton != null && attackButton.transform.localScale == Vector3.one;
		}

		internal static GameObject TapAndWaitForTheResult(int item)
		{
			Assert.True(GameSession.Tap(Buttons[item] + "AttackButton", () => Host.Scenes.Find("AttackDoneActionPopup") != null, 30f), "no attack result");
			return Host.Scenes.Find("AttackDoneActionPopup");
		}

		private static string Text(GameObject popup, string child)
		{
			return popup.transform.Find(child).GetComponents<Component>().Select(c => c.GetType().GetProperty("text")?.GetValue(c) as string).First(text => text != null);
		}

		private JObject Post(HttpClient client, string path, JObject request)
		{
			HttpResponseMessage response = client.PostAsync(_session.Server.Url + path, new StringContent(request.ToString(), Encoding.UTF8, "application/json")).Result;
			JObject answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
			Assert.Equal("OK", (string)answer["ErrorCode"]);
			return answer;
		}
	}
}
