using MideRel.Configuration.BuiltIn;
using MideRel.Configuration.Data;
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
	/// <summary>The admin panels, there in a development build only.</summary>
	[Collection("Game")]
	public class AdminPanelTests
	{
		private readonly GameSession _session;

		public AdminPanelTests(GameSession session)
		{
			_session = session;
		}

		[Fact]
		public void TheMasterAdminShowsTheServerAndOpensItsPanelInADevelopmentBuildAndRemovesItselfInAProductionOne()
		{
			GameObject Admin() => Engine.Activate(Engine.Build("AdminPanel", null, typeof(MasterAdminController)));
			GameObject development = Admin();
			Assert.Equal(_session.Server.Url.TrimEnd('/'), development.transform.Find("_serverAddressText").GetComponent<Text>().text);
			GameObject panel = development.transform.Find("_panel").gameObject;
			bool wasOpen = panel.activeSelf;
			development.GetComponent<MasterAdminController>().OnOpenAdminPanel();
			Assert.Equal(!wasOpen, panel.activeSelf);
			Assert.Equal(wasOpen ? "Debug" : "Close", development.transform.Find("_openPanelButtonText").GetComponent<Text>().text);
			Object.Destroy(development);

			BuildConfiguration build = ConfigurationSettings.Instance.Data.GetConfigurable<BuildConfiguration>();
			build.IsProduction = true;
			try
			{
				GameObject production = Admin();
				Engine.Run(0.1f);
				Assert.True(production == null);
			}
			finally
			{
				build.IsProduction = false;
			}
		}
	}
}
