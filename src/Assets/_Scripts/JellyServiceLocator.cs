/*
 * Gives the rest of the game static access to services held in four Strange contexts and one IoC
 * container. Startup code passes in the bootstrapper, prelogin, gameplay and popup contexts
 * through the Set...Context methods. Each property then resolves its service from one of those
 * contexts on every read rather than keeping it. The IoC container and trace log manager are
 * created by the static constructor, so they exist before any context is set. Apart from
 * IslandShop, properties that read a context call it with no null check, so a context must be set
 * before its services are read.
 */
using MideRel;
using MideRel.Logs;
using PirateKings;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.CloudAnalytics;
using PirateKings.Framework;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.FX;
using PirateKings.Game;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.Events;
using PirateKings.Game.FastSpin;
using PirateKings.Game.MyPirateAvatar.Controllers;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.Response;
using PirateKings.GUI;
using PirateKings.Input;
using MideRel.Textures;
using PirateKings.Managers;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Friends;
using PirateKings.Managers.Gifting;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Managers.Language;
using MideRel.Appsflyer;
using MideRel.Facebook;
using MideRel.FacebookConnector.Utils;
using MideRel.Ioc;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.GUI.IslandShop;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers.Caching;
using UnityEngine;

namespace MideRel
{
    public static class JellyServiceLocator
    {
        #region Public Static Fields

        /// <summary>
        /// Created once in the static constructor and readonly afterwards, so every caller shares
        /// this one trace log manager.
        /// </summary>
        public static readonly TraceUtils.TraceLogManager TraceLogManager;

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Backs the gameplay-scoped lookups (powerups, gifting, quests, FX, signals, IslandShop
        /// and others). It stays null until SetGameplayContext is called, and IslandShop is the
        /// only reader here that tolerates that.
        /// </summary>
        private static PirateKings.Framework.IStrangeBaseContext _gameplayStrangeContext;
        /// <summary>
        /// Serves most lookups, including GameConfig, which RegisterCloudAnalyticsSender reads.
        /// SetBootstrapperContext therefore has to run before that registration and before any
        /// bootstrapped service is read.
        /// </summary>
        private static PirateKings.Framework.IStrangeBaseContext _boostrapperContext;
        /// <summary>
        /// Only PromoService resolves through this context; PreloginContext hands the context
        /// itself out.
        /// </summary>
        private static PirateKings.Framework.IStrangeBaseContext _preloginContext;
        /// <summary>
        /// Read only by ActionPopupManager, so popup actions depend on SetPopupContext rather than
        /// on the gameplay context.
        /// </summary>
        private static PirateKings.Framework.IStrangeBaseContext _popupContext;

        #endregion

        #region Constructors

        /// <summary>
        /// A static constructor runs once, before the first access to any member of the class. That
        /// makes IocContainer ready for RegisterCloudAnalyticsSender without any extra setup call.
        /// </summary>
        static JellyServiceLocator()
        {
            // Assigned through the private setter; nothing else in this class replaces the
            // container afterwards.
            IocContainer = new MideRel.Ioc.JBIocContainer();
            TraceLogManager = new TraceUtils.TraceLogManager();
        }

        #endregion

        #region Public Static Properties

        public static AudioManager AudioManager
        {
            get { return _gameplayStrangeContext.GetInstance<AudioManager>(); }
        }

        public static PirateKings.Framework.Services.IPopupManager StrangePopupManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Framework.Services.IPopupManager>(); }
        }

        /// <summary>
        /// Unlike StrangePopupManager just above, which comes from the gameplay context, this
        /// manager comes from the popup context.
        /// </summary>
        public static IActionPopupManager ActionPopupManager
        {
            get { return _popupContext.GetInstance<IActionPopupManager>(); }
        }

        /// <summary>
        /// Among the lookups here, only CloudAnalytics reads from this container, and the
        /// ICloudAnalytics binding it needs is made by RegisterCloudAnalyticsSender.
        /// </summary>
        public static MideRel.Ioc.IIocContainer IocContainer
        {
            get;
            private set;
        }

        public static PirateKings.Game.AutoSpin.IAutoSpinController AutoSpinController
        {
            // The auto-spin and fast-spin controllers come from the bootstrapper context, so they
            // can be read as soon as SetBootstrapperContext has run, before gameplay starts.
            get { return _boostrapperContext.GetInstance<PirateKings.Game.AutoSpin.IAutoSpinController>(); }
        }

        public static PirateKings.Game.FastSpin.IFastSpinController FastSpinController
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.FastSpin.IFastSpinController>(); }
        }

        public static MideRel.Textures.ITextureUtils TextureUtils
        {
            get { return _boostrapperContext.GetInstance<MideRel.Textures.ITextureUtils>(); }
        }

        public static PirateKings.Managers.Caching.IFileCacheManager FileCacheManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Managers.Caching.IFileCacheManager>(); }
        }

        public static PirateKings.Managers.Language.ILanguageManager LanguageManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Managers.Language.ILanguageManager>(); }
        }

        public static PirateKings.CloudAnalytics.ICloudAnalytics CloudAnalytics
        {
            // Resolved from the IoC container rather than a Strange context, so it returns
            // whichever implementation RegisterCloudAnalyticsSender bound: the debug one or the
            // regular one.
            get { return IocContainer.Get<PirateKings.CloudAnalytics.ICloudAnalytics>(); }
        }

        public static PirateKings.Game.MyPirateAvatar.Inventory.IPirateAvatarsInventory PirateAvatarsInventory
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.MyPirateAvatar.Inventory.IPirateAvatarsInventory>(); }
        }

        public static PirateKings.Game.MyPirateAvatar.Controllers.IMyPirateAvatarController PirateAvatarController
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.MyPirateAvatar.Controllers.IMyPirateAvatarController>(); }
        }

        public static PirateKings.Game.MyPirateAvatar.Controllers.IPirateAvatarIconAndFlagDisplayHelper IconAndFlagDisplayHelper
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.MyPirateAvatar.Controllers.IPirateAvatarIconAndFlagDisplayHelper>(); }
        }

        public static PirateKings.Game.Events.IPirateKingsGameplayEventBus GameplayEventBus
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.Events.IPirateKingsGameplayEventBus>(); }
        }

        public static PirateKings.Game.Events.IPirateKingsAnimationsEventBus AnimationsEventBus
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.Events.IPirateKingsAnimationsEventBus>(); }
        }

        /// <summary>
        /// The powerup and friends-connector buses come from the gameplay context, while the
        /// gameplay, animation and Strange buses come from the bootstrapper context. The two groups
        /// therefore become readable after different Set calls.
        /// </summary>
        public static PirateKings.Game.Events.IPowerupsEventBus PowerupsEventBus
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Game.Events.IPowerupsEventBus>(); }
        }

        public static PirateKings.Framework.Helpers.IPirateKingsConfigurationManager GameConfig
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Framework.Helpers.IPirateKingsConfigurationManager>(); }
        }

        public static PirateKings.Game.Events.IFriendsConnectorEventBus FriendsConnectorEventBus
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Game.Events.IFriendsConnectorEventBus>(); }
        }

        /// <summary>
        /// Not resolved from any context; it holds whatever RegisterMainMenuTarget last stored and
        /// is null until then.
        /// </summary>
        public static PirateKings.GUI.IMainMenuInteractionInterface MainMenuInterface
        {
            get;
            private set;
        }

        public static PirateKings.Game.MyPirateAvatar.Response.ICkmClientPirateAvatarResponseHandler PirateAvatarResponseHandler
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.MyPirateAvatar.Response.ICkmClientPirateAvatarResponseHandler>(); }
        }

        public static PirateKings.Game.Events.IPirateKingsStrangeEventBus StrangeEventBus
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Game.Events.IPirateKingsStrangeEventBus>(); }
        }

        /// <summary>
        /// Returns the stored field directly, so it is null until SetGameplayContext runs and
        /// reflects any later replacement.
        /// </summary>
        public static PirateKings.Framework.IStrangeBaseContext GameplayContext
        {
            get { return _gameplayStrangeContext; }
        }

        /// <summary>
        /// Same as GameplayContext but for the prelogin field, so it is null until
        /// SetPreloginContext runs.
        /// </summary>
        public static PirateKings.Framework.IStrangeBaseContext PreloginContext
        {
            get { return _preloginContext; }
        }

        public static PirateKingsFacebook PirateKingsFacebook
        {
            get { return _boostrapperContext.GetInstance<PirateKingsFacebook>(); }
        }

        public static PirateKings.Input.ILegacyInputManager InputManager
        {
            // Goes through GameplayContext, which returns the same field the other gameplay
            // lookups use, so it resolves from the same context.
            get { return GameplayContext.GetInstance<PirateKings.Input.ILegacyInputManager>(); }
        }

        public static ErrorReportingManager ErrorReportingManager
        {
            get { return _boostrapperContext.GetInstance<ErrorReportingManager>(); }
        }

        public static ResourceManager ResourceManager
        {
            get { return _boostrapperContext.GetInstance<ResourceManager>(); }
        }

        public static UserTrackingManager UserTrackingManager
        {
            get { return _boostrapperContext.GetInstance<UserTrackingManager>(); }
        }

        public static AndroidInputManager AndroidInput
        {
            get { return _boostrapperContext.GetInstance<AndroidInputManager>(); }
        }

        public static PreloginManager PreloginManager
        {
            get { return _boostrapperContext.GetInstance<PreloginManager>(); }
        }

        public static MideRel.FacebookConnector.Utils.IJellyFacebookSettings JellyFacebookSettings
        {
            get { return _boostrapperContext.GetInstance<MideRel.FacebookConnector.Utils.IJellyFacebookSettings>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.IAvatarMaterialContainer AvatarMaterials
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Assets.Scripts.Managers.IAvatarMaterialContainer>(); }
        }

        public static PirateKings.Managers.IncentiveManager.IIncentiveManager IncentiveManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Managers.IncentiveManager.IIncentiveManager>(); }
        }

        public static PirateKings.Framework.Services.ICoroutineService CoroutineService
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Framework.Services.ICoroutineService>(); }
        }

        public static PirateKings.Assets.Scripts.Framework.Services.IPirateQuestsManager QuestsManager
        {
            // Quest, powerup and FX managers all need the gameplay context, while
            // PowerupDataManager and LeaderboardDataManager come from the bootstrapper context.
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.Framework.Services.IPirateQuestsManager>(); }
        }

        public static CKMClient CkmClient
        {
            get { return _boostrapperContext.GetInstance<CKMClient>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.LeaderboardDataManager LeaderboardDataManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Assets.Scripts.Managers.LeaderboardDataManager>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.PowerupDataManager PowerupDataManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Assets.Scripts.Managers.PowerupDataManager>(); }
        }

        public static PirateKings.Framework.Services.IPowerupManager PowerupManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Framework.Services.IPowerupManager>(); }
        }

        public static PirateKings.Assets.Scripts.Framework.Services.PowerupFxManager PowerupFxManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.Framework.Services.PowerupFxManager>(); }
        }

        public static PirateKings.Managers.Gifting.GiftDataManager GiftDataManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Managers.Gifting.GiftDataManager>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.ISpecialOfferBundleDataManager SpecialOfferBundleBundleDataManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Assets.Scripts.Managers.ISpecialOfferBundleDataManager>(); }
        }

        public static PirateKings.Managers.Gifting.IGiftingManager GiftManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Managers.Gifting.IGiftingManager>(); }
        }

        public static PirateKings.Assets.Scripts.Framework.Services.StealFxManager StealFxManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.Framework.Services.StealFxManager>(); }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Signals are resolved from the gameplay context only; the constraint limits TSignal to
        /// Strange Signal types.
        /// </summary>
        public static TSignal GetSignal<TSignal>() where TSignal : strange.extensions.signal.impl.Signal
        {
            return _gameplayStrangeContext.GetInstance<TSignal>();
        }

        /// <summary>
        /// General path for any bootstrapper binding that has no dedicated property here.
        /// </summary>
        public static TService GetBootstrappedService<TService>()
        {
            return _boostrapperContext.GetInstance<TService>();
        }

        /// <summary>
        /// Passes name through to the context, so the binding registered under that name is the one
        /// resolved.
        /// </summary>
        public static TService GetBootstrappedService<TService>(object name)
        {
            return _boostrapperContext.GetInstance<TService>(name);
        }

        #endregion

        #region More Public Static Properties

        public static PirateKings.FX.IPremiumStoreFxManager PremiumStoreFxManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.FX.IPremiumStoreFxManager>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.IClientSideNotifications ClientSideNotifications
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Assets.Scripts.Managers.IClientSideNotifications>(); }
        }

        public static PirateKings.Framework.DataTypes.WheelSegmentEconomyIcons WheelSegmentIcons
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Framework.DataTypes.WheelSegmentEconomyIcons>(); }
        }

        public static PirateKings.Assets.Scripts.GUI.TopWoodBar.ITopWoodBar TopWoodBar
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.GUI.TopWoodBar.ITopWoodBar>(); }
        }

        public static MideRel.Appsflyer.IAppsflyerManager AppsFlyerManager
        {
            get { return _boostrapperContext.GetInstance<MideRel.Appsflyer.IAppsflyerManager>(); }
        }

        public static PirateKings.Framework.Services.IPromoService PromoService
        {
            // The one lookup that goes through the prelogin context, so SetPreloginContext must
            // have run first.
            get { return _preloginContext.GetInstance<PirateKings.Framework.Services.IPromoService>(); }
        }

        public static PirateKings.Framework.Signals.Popups.ShowPromoPopupSignal ShowPromoSignal
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Framework.Signals.Popups.ShowPromoPopupSignal>(); }
        }

        public static MideRel.Facebook.IFacebookManager FacebookManager
        {
            get { return _boostrapperContext.GetInstance<MideRel.Facebook.IFacebookManager>(); }
        }

        public static PirateKings.Assets.Scripts.Managers.OtherPlayerIslandManager OtherPlayerIslandManager
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.Managers.OtherPlayerIslandManager>(); }
        }

        public static NewsManager NewsManager
        {
            // Comes from JellySingletonHolder rather than a context, so it does not depend on any
            // Set...Context call.
            get { return JellySingletonHolder<NewsManager, NewsManager>.Instance; }
        }

        public static PirateKings.Managers.Friends.IFriendsManager FriendsManager
        {
            get { return _boostrapperContext.GetInstance<PirateKings.Managers.Friends.IFriendsManager>(); }
        }

        public static PirateKings.Assets.Scripts.GUI.IslandShop.IslandShop IslandShop
        {
            get
            {
                // Lets callers ask for the shop before the gameplay context exists and get null
                // instead of a failed lookup.
                if (_gameplayStrangeContext == null)
                {
                    return null;
                }

                return _gameplayStrangeContext.GetInstance<PirateKings.Assets.Scripts.GUI.IslandShop.IslandShop>();
            }
        }

        public static IPirateKingsButton PirateKingsButton
        {
            get { return _gameplayStrangeContext.GetInstance<IPirateKingsButton>(); }
        }

        public static PirateKings.Framework.Services.IWheelBetsController WheelBetsController
        {
            get { return _gameplayStrangeContext.GetInstance<PirateKings.Framework.Services.IWheelBetsController>(); }
        }

        #endregion

        #region Registration

        public static void RegisterCloudAnalyticsSender(string baseServerAddress)
        {
            // Because && short-circuits, SaveManager.IsTestCloudAnalyticsEventCrash is only read
            // when IsDevelopment is true. GameConfig itself needs the bootstrapper context to be
            // set.
            if (GameConfig.IsDevelopment && SaveManager.IsTestCloudAnalyticsEventCrash)
            {
                // The debug implementation is bound only when both conditions hold; every other
                // case binds the regular CloudAnalytics.
                IocContainer.Register<PirateKings.CloudAnalytics.ICloudAnalytics, PirateKings.CloudAnalytics.CloudAnalyticsDebug>();
            }
            else
            {
                IocContainer.Register<PirateKings.CloudAnalytics.ICloudAnalytics, PirateKings.CloudAnalytics.CloudAnalytics>();
            }

            // This must follow the Register call, because the CloudAnalytics property resolves the
            // just-bound implementation from the container. The address is passed to Initialize
            // unchanged.
            CloudAnalytics.Initialize(baseServerAddress);
        }

        /// <summary>
        /// Replaces the context for every gameplay lookup. Properties resolve on each read, so all
        /// reads after this call go to the new context.
        /// </summary>
        public static void SetGameplayContext(PirateKings.Framework.IStrangeBaseContext gameplayContext)
        {
            _gameplayStrangeContext = gameplayContext;
        }

        /// <summary>
        /// Replacing this context affects most properties and GetBootstrappedService, since they
        /// resolve from it on every read.
        /// </summary>
        public static void SetBootstrapperContext(PirateKings.Framework.IStrangeBaseContext bootstrapperContext)
        {
            _boostrapperContext = bootstrapperContext;
        }

        public static void SetPreloginContext(PirateKings.Framework.IStrangeBaseContext preloginContext)
        {
            _preloginContext = preloginContext;
        }

        /// <summary>
        /// Only ActionPopupManager reads the context stored here.
        /// </summary>
        public static void SetPopupContext(PirateKings.Framework.IStrangeBaseContext popupContext)
        {
            _popupContext = popupContext;
        }

        /// <summary>
        /// Stores the reference only; MainMenuInterface returns it unchanged.
        /// </summary>
        public static void RegisterMainMenuTarget(PirateKings.GUI.IMainMenuInteractionInterface mainMenu)
        {
            MainMenuInterface = mainMenu;
        }

        #endregion
    }
}
