using System.IO;
using MideRel;
using MideRel.Textures;
using MideRel.Textures.Composites;
using Newtonsoft.Json.Linq;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Game
{
	/// <summary>Downloaded content and the file caches keep what they download on disk and read it back.</summary>
	[Collection("Game")]
	public class DownloadedContentTests
	{
		private readonly GameSession _session;

		public DownloadedContentTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void AnIslandTheGameDownloadedIsKeptOnDiskAndItsNextUseReadsThatCopy()
		{
			string url = new PKIslandsDlcUrlBuilder().BuildUrl(JellyServiceLocator.GameConfig.IslandBundlesAddress, "Island04.unity3d", 1);
			Assert.True(Engine.RunUntil(() => Caching.IsVersionCached(url, 1), 30f), "the island was never cached");
			string file = Caching.PathOf(url, 1);
			byte[] downloaded = File.ReadAllBytes(file);
			File.WriteAllText(file, new JObject { ["data"] = "{\"Buildings\":[{}]}" }.ToString());
			try
			{
				IslandItemsBundlePackage package = null;
				JellyServiceLocator.CoroutineService.StartCoroutine(JellyServiceLocator.ResourceManager.GetIslandData<IslandItemsBundlePackage>(4, p => package = p));
				Assert.True(Engine.RunUntil(() => package != null, 20f));
				Assert.True(package.IsDownloadedSuccessfully);
				Assert.Single(package.IslandData.Buildings);
			}
			finally
			{
				File.WriteAllBytes(file, downloaded);
			}
		}

		[Fact]
		public void APlayersPictureIsKeptAndLoadsFromTheCacheWhenTheWebCannotBeReached()
		{
			TexturesLoadData Load(string url)
			{
				TexturesLoadData loaded = null;
				JellyServiceLocator.CoroutineService.StartCoroutine(JellyTextureCacheManager.GetTextures(new[] { url }, new[] { "player-picture.png" }, data => loaded = data));
				Assert.True(Engine.RunUntil(() => loaded != null, 20f));
				return loaded;
			}

			Assert.False(Load("http://127.0.0.1:9/unreachable.png").DidLoad[0]);
			Assert.True(Load(_session.Server.Url + "textures/player.png").DidLoad[0]);
			Assert.True(JellyServiceLocator.FileCacheManager.IsFileCached("player-picture.png"));
			Assert.True(Load("http://127.0.0.1:9/unreachable.png").DidLoad[0]);

			// A picture kept from one address is not the one of another address whose file has the same name.
			bool? loaded = null;
			JellyServiceLocator.CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_session.Server.Url + "textures/gifts/box.png", (t, l) => loaded = l));
			Assert.True(Engine.RunUntil(() => loaded == true, 20f));
			loaded = null;
			JellyServiceLocator.CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture("http://127.0.0.1:9/promos/box.png", (t, l) => loaded = l));
			Assert.True(Engine.RunUntil(() => loaded != null, 20f));
			Assert.False(loaded);
		}
	}
}
