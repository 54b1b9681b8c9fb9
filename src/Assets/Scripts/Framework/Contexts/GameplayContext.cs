/*
 * Builds the dependency container for the gameplay scene. Scene objects and manager singletons
 * exposed by GameplayContextView become injectable values, views are paired with mediators, and
 * signals are bound as shared singletons and wired to commands. MapBindings runs these steps in a
 * fixed order: it registers the context with JellyServiceLocator first, then binds the core
 * bindings, then hands powerups, tournaments, gifting, quests and wheel bets to binder helpers.
 * Several bindings depend on flags in the login response, so that response must be loaded before
 * mapping. The command binder is swapped for a signal-driven one, so dispatching a bound signal
 * runs its command.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Commands.Attack;
using PirateKings.Assets.Scripts.Framework.Commands.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Commands.Gameplay;
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;
using PirateKings.Assets.Scripts.Framework.Commands.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Commands.Tournaments;
using PirateKings.Assets.Scripts.Framework.Commands.Tutorial;
using PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers;
using PirateKings.Assets.Scripts.Framework.DataTypes;
using PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Mediators.NavButtons;
using PirateKings.Assets.Scripts.Framework.Mediators.Player;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.Mediators.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Attack;
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Signals.Gameplay.Islands;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Signals.SpecialWheel;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Views.NavButtons;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.IslandShop;
using PirateKings.Assets.Scripts.GUI.Popups;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.FX;
using PirateKings.Framework.BinderHelpers;
using PirateKings.Framework.Commands.IncentiveReward;
using PirateKings.Framework.Commands.Popups;
using PirateKings.Framework.Commands.ShareGame;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Mediators.FriendsConnect;
using PirateKings.Framework.Mediators.FriendsConnector;
using PirateKings.Framework.Mediators.Indicators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Attribution;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Framework.Signals.Tutorial;
using PirateKings.Framework.Views;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Framework.Views.FriendsConnector;
using PirateKings.Framework.Views.Indicators;
using PirateKings.Framework.Views.Player;
using PirateKings.GUI;
using PirateKings.GUI.Popups;
using PirateKings.Input;
using PirateKingsConfigurationEditor;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace PirateKings.Framework
{
    public class GameplayContext : BaseMvcsContext
    {
        /// <summary>
        /// Copied from the view in the constructor and bound as a singleton in BindServices, so
        /// injected classes receive this exact configuration object.
        /// </summary>
        private PirateKingsClientInputManagerConfiguration _inputManagerConfig;
        /// <summary>
        /// Source of the serialized scene references, such as cameras, FX managers and views, that
        /// the binding methods turn into injectable values.
        /// </summary>
        private GameplayContextView _view;

        public GameplayContext(GameplayContextView view) : base(view)
        {
            _inputManagerConfig = view.InputManagerConfig;
            _view = view;
        }

        /// <summary>
        /// The order matters here. Services and signals are bound before the feature helpers run,
        /// and the helpers receive this context, so they find the core bindings already present.
        /// </summary>
        protected override void MapBindings()
        { 
            JellyServiceLocator.SetGameplayContext(this);
            BindViewToMediators();
            BindServices();
            BindSignals();
            BindSignalsToCommands();
            RegisterAndBindPowerupsTypes();
            RegisterAndBindTournaments();
            RegisterAndBindGiftingTypes();
            RegisterAndBindPirateQuestsFeature();
        }

        private void BindServices()
        {
            // ToValue(...).ToSingleton() hands the same existing object to every injection point
            // rather than having the injector construct one. Here the object is built once from
            // two view fields.
            injectionBinder.Bind<WheelSegmentEconomyIcons>().ToValue(new WheelSegmentEconomyIcons(_view.WheelEconomyIcons, _view.CashWheelCampaignIcon)).ToSingleton();
            injectionBinder.Bind<IPremiumStoreFxManager>().ToValue(_view.PremiumStoreFxManager).ToSingleton();
            injectionBinder.Bind<PirateKingsClientInputManagerConfiguration>().ToValue(_inputManagerConfig).ToSingleton();
            // Binds the cross-context injection binder to itself, so injected classes can look up
            // or add bindings at runtime.
            injectionBinder.Bind<ICrossContextInjectionBinder>().ToValue(injectionBinder).ToSingleton();
            injectionBinder.Bind<UGUIInputManager>().ToSingleton();
            // Singletons bound by type are created only when first requested. Requesting this one
            // immediately forces the UGUI input manager to exist now rather than on first
            // injection.
            injectionBinder.GetInstance<UGUIInputManager>();
            BindLegacyInputManager();
            // Each Instance property is read once, at mapping time, so the binding holds whatever
            // object exists at that moment.
            injectionBinder.Bind<GUIManager>().ToValue(GUIManager.Instance).ToSingleton();
            injectionBinder.Bind<TransitionManager>().ToValue(TransitionManager.Instance).ToSingleton();
            injectionBinder.Bind<TutorialManager>().ToValue(TutorialManager.Instance).ToSingleton();
            injectionBinder.Bind<InvitePopup>().ToValue(InvitePopup.Instance).ToSingleton();
            injectionBinder.Bind<SlotMachine>().ToValue(SlotMachine.Instance).ToSingleton();
            injectionBinder.Bind<IMainMenuInteractionInterface>().ToValue(_view.MainMenuController).ToSingleton();
            injectionBinder.Bind<ClaimProgressBarPowerupDecorator>().ToSingleton();
            injectionBinder.Bind<TopWoodBarView>().ToValue(_view.TopWoodBarView).ToSingleton();
            // Unlike the value bindings around it, TopWoodBar is constructed by the injector on
            // first request and then shared. TopWoodBarView is bound just above, so it is
            // available for injection.
            injectionBinder.Bind<ITopWoodBar>().To<TopWoodBar>().ToSingleton();
            injectionBinder.Bind<OtherPlayerIslandManager>().ToValue(_view.OtherPlayerIslandManager).ToSingleton();
            injectionBinder.Bind<Wheel>().ToValue(Wheel.Instance).ToSingleton();
            injectionBinder.Bind<IPirateKingsButton>().ToValue(_view.PirateKingsButton).ToSingleton();
            injectionBinder.Bind<GameManager>().ToValue(GameManager.Instance).ToSingleton();
            injectionBinder.Bind<IslandShopSaleManager>().ToSingleton();
            injectionBinder.Bind<IslandShop>().ToValue(_view.IslandShop).ToSingleton();
            injectionBinder.Bind<AttackFxManager>().ToValue(_view.AttackFxManager).ToSingleton();
            injectionBinder.Bind<StealFxManager>().ToValue(_view.StealFxManager).ToSingleton();
            // Wheel bets and the camera service are bound as part of the services step, before any
            // signal or mediator bindings.
            RegisterWheelBetsFeature();
            BindCameraService();
            // Clearing the existing AudioManager binding first ensures the type is bound only to
            // AudioManager.Instance. CrossContext makes it injectable in other contexts too.
            injectionBinder.Unbind<AudioManager>();
            injectionBinder.Bind<AudioManager>().ToValue(AudioManager.Instance).ToSingleton().CrossContext();
        }

        private void BindCameraService()
        {
            // The four cameras come straight from the view, so their fields must be assigned in
            // the scene before this context maps its bindings.
            GameCameraService cameraService = new GameCameraService(
                _view.GameWorldCamera,
                _view.GuiCamera,
                _view.TkCamera,
                _view.FxCamera);
            injectionBinder.Bind<IGameCameraService>().ToValue(cameraService).ToSingleton();
        }

        private void RegisterWheelBetsFeature()
        {
            // Reads BetWheelsData from the login response, so LoginResponse must already be set.
            // It passes the wheel and bet control views so the helper can bind the feature to
            // them.
            WheelBetsBindingHelper.BindWheelBetFeature(this, LoginResponseContainer.LoginResponse.BetWheelsData,
                _view.WheelView, _view.BetControlsView);
        }

        private void RegisterAndBindPowerupsTypes()
        {
            // The powerup feature is bound only when the login flag is set. For example, with
            // powerups_enabled false, no powerup bindings come from this helper.
            if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
            {
                PowerUpsBinderHelper.BindPowerUpFeature(this, _view);
            }
        }

        private void RegisterAndBindTournaments()
        {
            // Tournaments are bound regardless of any login flag and receive the view's tournament
            // FX manager.
            TournamentsBindingHelper.BindTournamentsFeature(this, _view.TournamentsFxManager);
        }

        private void RegisterAndBindGiftingTypes()
        {
            // Unlike powerups, the gifting flag is not checked here. It is passed to the helper,
            // which decides what to bind.
            GiftingBinderHelper.BindGiftingFeature(this, LoginResponseContainer.LoginResponse.Variables.gifting_enabled);
        }

        private void RegisterAndBindPirateQuestsFeature()
        {
            PirateQuestsBindingHelper.BindPirateQuestsFeature(this);
        }

        private void BindLegacyInputManager()
        {
            // The existing binding is removed first, so the cross-context binder ends up holding
            // this LegacyInputManager singleton.
            injectionBinder.Unbind<ILegacyInputManager>();
            injectionBinder.Bind<ILegacyInputManager>().To<LegacyInputManager>().ToSingleton().CrossContext();
            // Registers the legacy input manager type with the base context's disposables list.
            AddToDisposablesList<ILegacyInputManager>();
        }

        private void BindViewToMediators()
        {
            // Each mapping tells the mediation binder which mediator to create when a view of that
            // type registers with this context.
            mediationBinder.Bind<WheelBetSegmentView>().To<Framework.Mediators.WheelBetSegmentMediator>();
            mediationBinder.Bind<WheelSegmentView>().To<Framework.Mediators.WheelSegmentMediator>();
            mediationBinder.Bind<ClaimProgressBarView>().To<PirateKings.GUI.Popups.ClaimProgressBarMediator>();
            mediationBinder.Bind<MainMenuView>().To<MainMenuMediator>();
            mediationBinder.Bind<MenuFreeChestVideoButtonView>().To<MenuFreeChestVideoButtonMediator>();
            mediationBinder.Bind<NavFreeChestVideoButtonView>().To<NavFreeChestVideoButtonMediator>();
            mediationBinder.Bind<PromoOrTournamentIconView>().To<PromoOrTournamentIconMediator>();
            mediationBinder.Bind<MyPirateAvatarsView>().To<MyPirateAvatarsMediator>();
            mediationBinder.Bind<GameIndicatorsView>().To<GameIndicatorsMediator>();
            mediationBinder.Bind<LeaderboardView>().To<LeaderboardMediator>();
            mediationBinder.Bind<PremiumStoreView>().To<PremiumStoreMediator>();
            mediationBinder.Bind<PromotionalNavButtonView>().To<PromotionalNavButtonMediator>();
            mediationBinder.Bind<FriendsConnectView>().To<FriendsConnectMediator>();
            mediationBinder.Bind<MyMatiesView>().To<MyMatiesMediator>();
            mediationBinder.Bind<FriendsConnectorIndicatorView>().To<FriendsConnectorIndicatorMediator>();
            mediationBinder.Bind<PlayerResourcesStatusBarView>().To<PlayerResourcesStatusBarMediator>();
            mediationBinder.Bind<MatiesRequestsView>().To<MatiesRequestsMediator>();
            mediationBinder.Bind<DoubleHitPowerupView>().To<DoubleHitPowerupMediator>();
            mediationBinder.Bind<AddMatiesView>().To<AddMatiesMediator>();

            // Read from the login response, so LoginResponse must be non-null when bindings are
            // mapped.
            ClientABVariables gameVariables = LoginResponseContainer.LoginResponse.Variables;
            // Both flags are required. For example, fourth_shield_enabled true with
            // gifting_enabled false leaves SendFourthShieldTabView without a mediator in this
            // context.
            if (gameVariables.fourth_shield_enabled && gameVariables.gifting_enabled)
            {
                mediationBinder.Bind<SendFourthShieldTabView>().To<SendFourthShieldTabMediator>();
            }
        }

        private void BindSignals()
        {
            // Signals are bound as singletons so that mediators injecting a signal and the
            // commands bound to it share one instance, and a dispatch reaches every listener.
            injectionBinder.Bind<CompleteIslandSignal>().ToSingleton();
            injectionBinder.Bind<ShareGameSignal>().ToSingleton();
            injectionBinder.Bind<SideMenuOpenStartSignal>().ToSingleton();
            injectionBinder.Bind<SideMenuClosedSignal>().ToSingleton();
            injectionBinder.Bind<Framework.Signals.Gameplay.Wheel.WheelSpinStartSignal>().ToSingleton();
            injectionBinder.Bind<Framework.Signals.Gameplay.Wheel.WheelSpinEndSignal>().ToSingleton();
            injectionBinder.Bind<PurchaseSpecialOfferBundleSignal>().ToSingleton();
            injectionBinder.Bind<StartSpecialWheelTutorialSignal>().ToSingleton();
            injectionBinder.Bind<StartAttackSequenceSignal>().ToSingleton();
            injectionBinder.Bind<AttackTargetSignal>().ToSingleton();
        }

        private void BindSignalsToCommands()
        {
            // Each mapping makes a dispatch of the signal run its command through the
            // SignalCommandBinder installed in addCoreComponents.
            commandBinder.Bind<CompleteIslandSignal>().To<CompleteIslandCommand>();
            commandBinder.Bind<ShareGameSignal>().To<ShareGameCommand>();
            commandBinder.Bind<Framework.Signals.System.CloseApplicationSignal>().To<CloseApplicationCommand>();
            commandBinder.Bind<ShowTournamentPopupSignal>().To<ShowTournamentPopupCommand>();
            commandBinder.Bind<ShowPromoPopupSignal>().To<ShowPromoPopupCommand>();
            commandBinder.Bind<PromoPopupButtonClickSignal>().To<PromoPopupButtonClickCommand>();
            commandBinder.Bind<ShowPremiumStoreSignal>().To<ShowPremiumStoreCommand>();
            commandBinder.Bind<Framework.Signals.IncentiveReward.PlayIncentiveVideoSignal>().To<PlayIncentiveVideoCommand>();
            commandBinder.Bind<UpdateIncetiveRewardSignal>().To<UpdateIncetiveRewardCommand>();
            // The out-of-spins signal and command mappings are built by a utility that takes the
            // command binder directly.
            OutOfSpinsSequenceUtil.OutOfSpinsSequenceBuilder(commandBinder);
            commandBinder.Bind<OpenFriendsConnectSignal>().To<OpenFriendsConnectCommand>();
            commandBinder.Bind<PurchaseSpecialOfferBundleSignal>().To<PurchaseSpecialOfferBundleCommand>();
            commandBinder.Bind<Framework.Signals.Popups.PurchasePromoPopupBundleSignal>().To<PurchasePromoPopupBundleCommand>();
            commandBinder.Bind<ClaimEndTutorialRewardSignal>().To<ClaimEndTutorialRewardCommand>();
            commandBinder.Bind<StartAttackSequenceSignal>().To<StartAttackSequenceCommand>();
            commandBinder.Bind<AttackTargetSignal>().To<AttackTargetCommand>();
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            // The default command binder is replaced with SignalCommandBinder so that
            // commandBinder.Bind accepts signals as triggers. It is bound as a singleton so every
            // lookup gets the same binder.
            injectionBinder.Unbind<ICommandBinder>();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
        }
    }
}
