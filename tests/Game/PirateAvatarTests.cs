using System.Linq;
using MideRel;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
	/// <summary>The pirate avatars: the My Pirates page, the chest bought with cash, and the avatar put to use.</summary>
	[Collection("Game")]
	public class PirateAvatarTests
	{
		private const string Page = "GameplayContext/MainMenuController/SecondPage/MyPiratesPage";

		private readonly GameSession _session;

		public PirateAvatarTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void TheChestIsRefusedWithoutItsCashBoughtWithItAndItsNewAvatarPutToUseFlagsTheIsland()
		{
			PromotionTests.EndTutorial(_session);
			PromotionTests.ClosePromotions();
			GameSession.WaitForWheel();
			var pirate = _session.Server.Find(p => p.Key == JellyServiceLocator.CkmClient.SecretKey);
			Assert.True(GameSession.Tap("SideMenuTab", () => JellyServiceLocator.MainMenuInterface.IsMenuOpened));
			Assert.True(GameSession.Tap("MyPiratesButton", () => Host.Scenes.Find(Page) != null));
			Engine.Run(2f);
			Assert.Equal(pirate.Owned.Count + "/8 collected", Host.Scenes.Find(Page + "/Avatars/_avatarsCollectedText").GetComponent<Text>().text);
			if (Host.Scenes.Find("FirstAvatarClaimButton") != null)
				Assert.True(GameSession.Tap("FirstAvatarClaimButton", () => Host.Scenes.Find("FirstAvatarClaimButton") == null));

			int owned = pirate.Owned.Count;
			long price = long.Parse(Host.Scenes.Find(Page + "/MoreAvatarsBanner/_priceText").GetComponent<TextMeshProUGUI>().text.Replace(",", ""));
			pirate.Cash = price - 1;
			Assert.True(GameSession.Tap("BuyChestButton", () => Host.Scenes.Find("OutOfCashPopup") != null), "no out-of-cash popup");
			Engine.Run(1f);
			Assert.True(GameSession.Tap("OutOfCashCloseButton", () => !GameSession.Find("OutOfCashPopup").GetComponent<PirateKings.GUI.Side_Menu.MessagePopups.OutOfCashMessagePopup>().IsOpen));
			Assert.Equal(owned, pirate.Owned.Count);
			Assert.Equal(owned, JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount);

			var before = pirate.Owned.ToArray();
			pirate.Cash = price;
			Assert.True(GameSession.Tap("BuyChestButton", () => Host.Scenes.Find("NewAvatarPopup(Clone)") != null, 30f));
			Assert.Equal(0, pirate.Cash);
			string bought = pirate.Owned.Except(before).Single();
			Assert.True(GameSession.Tap("UseNowButton", () => pirate.Avatar == bought && JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id == bought));
			Texture flag = null;
			JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.GetIconsVisualDataAsync((result, icons) => flag = icons.PirateFlagTexture);
			Assert.True(Engine.RunUntil(() => flag != null, 10f));
			Assert.Same(flag, IslandManager.Instance.PlayerIsland.Flag.material.mainTexture);
			Engine.Run(2f);
			Assert.True(GameSession.Tap("MyPiratesBackButton", () => Host.Scenes.Find(Page) == null));
			Assert.True(GameSession.Tap("SideMenuTab", () => !JellyServiceLocator.MainMenuInterface.IsMenuOpened));
		}
	}
}
