/*
 * Builds the root dependency container for a StrangeIoC-style MVCS context: the constructor keeps
 * assets supplied by the scene, MapBindings registers services and shared signals, and Launch
 * dispatches the START event. Most bindings are marked CrossContext so that contexts created later
 * inject the same instances. Order inside BindServices matters, because some steps read earlier
 * bindings straight back out of injectionBinder. A few objects are built here and bound as values
 * (configuration manager, AppsFlyer manager, notifications, Android input manager); the rest are
 * bound by type.
 */
using MideRel;
using MideRel.Appsflyer;
using MideRel.Appsflyer.Configuration;
using MideRel.Appsflyer.ConversionDataProvider;
using MideRel.Configuration.Concrete;
using MideRel.Configuration.Data;
using MideRel.Configuration.Interfaces;
using MideRel.Facebook;
using MideRel.FacebookConnector.Utils;
using MideRel.ShareGame;
using PirateKings.AnalyticsSenders;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.Events;
using PirateKings.Game.FastSpin;
using PirateKings.Game.MyPirateAvatar.Controllers;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.Response;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Signals.System;
using PirateKings.Framework.Signals.Tutorial;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Caching;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Managers.Language;
using PirateKings.Framework;
using MideRel.Textures;
using System;
using strange.extensions.context.api;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.BootStrapper
{
	public class BootstrapperContext : BaseMvcsContext
	{
		private readonly IAvatarMaterialContainer _avatarMaterialContainer;
		private readonly IJellyFacebookSettings _facebokSettings;
		private readonly Texture2D _defaultFacebookProfile;

		/// <summary>
		/// The false flag goes to the base constructor. BootstrapperContextView calls
		/// Start().Launch() itself, after it has added its START listener.
		/// </summary>
		public BootstrapperContext(MonoBehaviour view, IAvatarMaterialContainer avatarMaterialContainer, IJellyFacebookSettings facebookSettings, Texture2D defaultFacebookProfileTexture) : base(view, false)
		{
			_avatarMaterialContainer = avatarMaterialContainer;
			_facebokSettings = facebookSettings;
			_defaultFacebookProfile = defaultFacebookProfileTexture;
		}

		/// <summary>
		/// Editor-only services are registered first, then all services, then the signals shared
		/// across contexts.
		/// </summary>
		protected override void MapBindings()
		{
			BindEditorOnlyServices();
			BindServices();
			BindCrossContextSignals();
		}

		/// <summary>
		/// Each signal type maps to one shared instance marked CrossContext. A dispatch from any
		/// context therefore reaches listeners injected in the others.
		/// </summary>
		private void BindCrossContextSignals()
		{
			injectionBinder.Bind<ShowPopupSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ClosePopupRequestSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowTextMessageSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<PopupClosedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowLoaderSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowBackgroundSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<HideBackgroundSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<BackgroundClickedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<PromoPopupButtonClickSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<CloseApplicationSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ClaimEndTutorialRewardSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<IncentiveClaimButtonClickedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChestRewardAnimationEndedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<RewardedCoinsHitTopBarSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<WoodenChestIdleStartSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<WoodenChestIdleEndSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChestRewardAnimationStartedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<IncentivePirateAvatarRewardSequenceSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<UpdateIncetiveRewardSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<OutOfSpinsTriggerFunnelSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ClaimTournamentPrizesSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<PlayIncentiveVideoSignal>().ToSingleton().CrossContext();
		}

		/// <summary>
		/// The instance is created here and registered under its interface with
		/// AddToDisposablesList, so the base context knows to dispose it.
		/// </summary>
		private void BindPushNotificationsService()
		{
			var notifications = new ClientSideNotifications();
			injectionBinder.Bind<IClientSideNotifications>().ToValue(notifications).ToSingleton();
			AddToDisposablesList<IClientSideNotifications>();
		}

		/// <summary>
		/// ConfigurationSettingsData is bound first because the ConfigurationManager constructor
		/// reads it back from the binder on the next line. IConfigurationManager is bound to that
		/// single instance. IPirateKingsConfigurationManager is bound by type as a singleton.
		/// </summary>
		private void BindGameConfiguration()
		{
			injectionBinder.Bind<ConfigurationSettingsData>().ToValue(ConfigurationSettings.Instance.Data).ToSingleton().CrossContext();
			var configurationManager = new ConfigurationManager(injectionBinder.GetInstance<ConfigurationSettingsData>());
			injectionBinder.Bind<IConfigurationManager>().ToValue(configurationManager).CrossContext();
			injectionBinder.Bind<IPirateKingsConfigurationManager>().To<PirateKingsConfigurationManager>().ToSingleton().CrossContext();
		}

		/// <summary>
		/// BindGameConfiguration must run first, because SetupAppsFlyer resolves
		/// ConfigurationSettingsData and IPirateKingsConfigurationManager from the binder.
		/// BindFacebookManager resolves PirateKingsFacebook at once, so whatever that type injects
		/// must be bound before it. That is why the Facebook settings and avatar material container
		/// are registered above it.
		/// </summary>
		private void BindServices()
		{
			BindGameConfiguration();

			injectionBinder.RegisterCrossContextSingleton<ICoroutineService, CoroutineService>();
			injectionBinder.RegisterCrossContextSingleton<ILanguageManager, LanguageManager>();
			SetupAppsFlyer();
			BindAnalyticsSenders();
			injectionBinder.RegisterCrossContextSingleton(_facebokSettings);
			injectionBinder.RegisterCrossContextSingleton(_avatarMaterialContainer);
			BindMyPirateAvatarServices();
			BindFileCacheManager();
			BindFacebookManager();
			BindIncentiveManager();
			BindAndroidInputManager();
			BindShareGameService();
			BindPushNotificationsService();
			injectionBinder.RegisterCrossContextSingleton<IAutoSpinController, AutoSpinController>();
			injectionBinder.RegisterCrossContextSingleton<IFastSpinController, FastSpinController>();
			injectionBinder.RegisterCrossContextSingleton<ITextureUtils, TextureUtils>();
			injectionBinder.RegisterCrossContextSingleton<IPirateKingsGameplayEventBus, PirateKingsGameplayEventBus>();
			injectionBinder.RegisterCrossContextSingleton<IPirateKingsStrangeEventBus, PirateKingsesStrangeEventBus>();
			injectionBinder.RegisterCrossContextSingleton<IFriendsConnectorEventBus, FriendsConnectorEventBus>();
			injectionBinder.RegisterCrossContextSingleton<IPirateKingsAnimationsEventBus, PirateKingsAnimationsEventBus>();
			injectionBinder.RegisterCrossContextSingleton<ICkmClientPirateAvatarResponseHandler, CkmClientPirateAvatarResponseHandler>();
			injectionBinder.RegisterCrossContextSingleton<PreloginManager>();
			injectionBinder.RegisterCrossContextSingleton<LeaderboardDataManager>();
			injectionBinder.RegisterCrossContextSingleton<ResourceManager>();
			injectionBinder.RegisterCrossContextSingleton<AndroidManager>();
			injectionBinder.RegisterCrossContextSingleton<UserTrackingManager>();
			injectionBinder.RegisterCrossContextSingleton<ISpecialOfferBundleDataManager, SpecialOfferBundleDataManager>();
			injectionBinder.RegisterCrossContextSingleton<ShowPromoPopupSignal>();
			injectionBinder.RegisterCrossContextSingleton<FailedToLoadPromoPopup>();
		}

		/// <summary>
		/// Any exception in this chain is logged and swallowed, so startup continues. This covers a
		/// missing configurable, a failed provider lookup, a failed Initialize or a failed
		/// conversion request. If the failure comes before the Bind call, IAppsflyerManager stays
		/// unbound.
		/// </summary>
		private void SetupAppsFlyer()
		{
			try
			{
				var configurationData = injectionBinder.GetInstance<ConfigurationSettingsData>();
				var appsflyerConfiguration = configurationData.GetConfigurable<AppsflyerConfiguration>();
				var configurationManager = injectionBinder.GetInstance<IPirateKingsConfigurationManager>();
				var appsflyerAppId = GetAppsflyerAppId(configurationManager);
				var appsFlyerProvider = appsflyerConfiguration.GetAppsFlyerProvider(appsflyerAppId);
				var appsflyerManager = new AppsflyerManager(appsFlyerProvider);
				// The manager is bound before Initialize and the conversion request. If either of
				// those throws, the binding is already in place.
				injectionBinder.Bind<IAppsflyerManager>().ToValue(appsflyerManager).ToSingleton().CrossContext();
				appsflyerManager.Initialize();
				appsflyerManager.SendConversionDataRequest();
			}

			catch (Exception ex)
			{
				Debugger.Log("Error has occured during AppsFlyer initialization. " + ex.Message);
			}
		}

		/// <summary>
		/// The AppsFlyer app id is the BuildBundleId reported by the configuration manager.
		/// </summary>
		private string GetAppsflyerAppId(IPirateKingsConfigurationManager configurationManager)
		{
			return configurationManager.BuildBundleId;
		}

		/// <summary>
		/// Both senders share the IAnalyticsSender interface and are told apart only by name.
		/// Consumers must ask for the named binding, either AnalyticsSenderType.Jdp or
		/// AnalyticsSenderType.Sqs.
		/// </summary>
		private void BindAnalyticsSenders()
		{
			injectionBinder.Bind<IAnalyticsSender>().To<JdpAnalyticsSender>().CrossContext().ToSingleton().ToName(AnalyticsSenderType.Jdp);
			injectionBinder.Bind<IAnalyticsSender>().To<SQSAnalyticsSender>().CrossContext().ToSingleton().ToName(AnalyticsSenderType.Sqs);
		}

		/// <summary>
		/// There is no ToSingleton here, so under Strange binding rules each injection receives a
		/// new MobileFileCacheManager.
		/// </summary>
		private void BindFileCacheManager()
		{
			injectionBinder.Bind<IFileCacheManager>().To<MobileFileCacheManager>().CrossContext();
		}

		private void BindMyPirateAvatarServices()
		{
			injectionBinder.RegisterCrossContextSingleton<IPirateAvatarIconAndFlagDisplayHelper, PirateAvatarIconAndFlagDisplayHelper>();
			injectionBinder.RegisterCrossContextSingleton<IMyPirateAvatarController, MyPirateAvatarController>();
			injectionBinder.RegisterCrossContextSingleton<IPirateAvatarsInventory, PirateAvatarsInventory>();
		}

		/// <summary>
		/// PirateKingsFacebook is resolved right after it is registered, so that the default
		/// profile texture from the scene can be handed to it. This forces the object to be created
		/// now.
		/// </summary>
		private void BindFacebookManager()
		{
			injectionBinder.RegisterCrossContextSingleton<IFacebookManager, JellyFacebookManager>();
			injectionBinder.RegisterCrossContextSingleton<PirateKingsFacebook>();
			var pirateKingsFacebook = injectionBinder.GetInstance<PirateKingsFacebook>();
			pirateKingsFacebook.SetFacebookDefaultProfileTexture(_defaultFacebookProfile);
		}

		private void BindIncentiveManager()
		{
			injectionBinder.RegisterCrossContextSingleton<IIncentiveManager, IncentiveManager>();
		}

		/// <summary>
		/// The manager is created here, added to the disposables list and bound as a cross-context
		/// value.
		/// </summary>
		private void BindAndroidInputManager()
		{
			var androidInputManager = new AndroidInputManager();
			AddToDisposablesList<AndroidInputManager>();
			injectionBinder.Bind<AndroidInputManager>().ToValue(androidInputManager).ToSingleton().CrossContext();
		}

		private void BindEditorOnlyServices()
		{
			injectionBinder.RegisterCrossContextSingleton<ErrorReportingManager>();
		}

		private void BindShareGameService()
		{
			injectionBinder.RegisterCrossContextSingleton<IShareGameManager, AndroidShareGameManager>();
		}

		/// <summary>
		/// Dispatching ContextEvent.START is what lets BootstrapperContextView move on to the next
		/// scene.
		/// </summary>
		public override void Launch()
		{
			eventDispatcher.Dispatch(ContextEvent.START);
		}
	}
}
