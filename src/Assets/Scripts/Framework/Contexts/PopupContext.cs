/*
 * Builds the context that owns popups. It binds the popup manager interfaces cross-context so
 * other contexts can inject them, and pairs each popup view type with its mediator. The context
 * registers itself with JellyServiceLocator before any binding.
 */
using MideRel;
using PirateKings.Framework;
using PirateKings.Framework.Contexts.Views;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Mediators.FriendsConnect;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.GUI.Popups;

namespace PirateKings.Assets.Scripts.Framework.Contexts
{
    public class PopupContext : BaseMvcsContext
    {
        /// <summary>
        /// Kept so MapBindings can take the action popup manager instance from the scene.
        /// </summary>
        private PopupContextView _view;
        
        public PopupContext(PopupContextView view) : base(view)
        {
            _view = view;
        }
        
        protected override void MapBindings()
        {
            JellyServiceLocator.SetPopupContext(this);
            
            // Both interfaces are unbound first, so the cross-context binder ends up holding only
            // the instances bound below.
            injectionBinder.Unbind<IActionPopupManager>();
            injectionBinder.Unbind<IPopupManager>();
            // The action popup manager is an existing scene object taken from the view, not
            // created by the injector.
            injectionBinder.Bind<IActionPopupManager>().ToValue(_view.ActionPopupManager).ToSingleton().CrossContext();
            
            // PopupManager, by contrast, is constructed by the injector on first request and then
            // shared across contexts.
            injectionBinder.Bind<IPopupManager>().To<PirateKings.Framework.Services.PopupManager>().ToSingleton().CrossContext();
            
            // Each view type here gets its mediator when it registers with this context.
            mediationBinder.Bind<PopupManagerView>().To<PopupManagerMediator>();
            mediationBinder.Bind<FreeChestPopupView>().To<FreeChestPopupMediator>();
            mediationBinder.Bind<RemoveFriendPopupView>().To<RemoveFriendPopupMediator>();
            mediationBinder.Bind<AutoSpinTutorialPopupView>().To<AutoSpinTutorialPopupMediator>();
            mediationBinder.Bind<AvatarEnterNamePopupView>().To<AvatarEnterNamePopupMediator>();
            mediationBinder.Bind<CreditsPopupView>().To<CreditsPopupMediator>();
            mediationBinder.Bind<ExitApplicationPopupView>().To<ExitApplicationPopupMediator>();
            mediationBinder.Bind<FacebookDisconnectPopupView>().To<FacebookDisconnectPopupMediator>();
            mediationBinder.Bind<InsertFriendCodePopupView>().To<InsertFriendCodePopupMediator>();
            mediationBinder.Bind<InviteMatiesPopupView>().To<InviteMatiesPopupMediator>();
            mediationBinder.Bind<NewWheelBetMultiplierPopupView>().To<NewWheelBetMultiplierPopupMediator>();
            mediationBinder.Bind<NoFreeChestVideoPopupView>().To<NoFreeChestVideoPopupMediator>();
            mediationBinder.Bind<OutOfCashTheftPopupView>().To<OutOfCashTheftPopupMediator>();
            mediationBinder.Bind<PromoPopupView>().To<PromoPopupMediator>();
            mediationBinder.Bind<SendShieldToFriendView>().To<SendShieldToFriendMediator>();
            mediationBinder.Bind<StatisticsPopupView>().To<StatisticsPopupMediator>();
            mediationBinder.Bind<TournamentPopupView>().To<TournamentPopupMediator>();
            mediationBinder.Bind<TriggeredPromoPopupView>().To<TriggeredPromoPopupMediator>();
            mediationBinder.Bind<TutorialEndPopupView>().To<TutorialEndPopupMediator>();
            mediationBinder.Bind<UpsalePopupView>().To<UpsalePopupMediator>();
            mediationBinder.Bind<WatchVideoPopupView>().To<WatchVideoPopupMediator>();
            // AddMatiesView is also mapped in the gameplay context. Each context's mediation
            // binder handles the views that register with it.
            mediationBinder.Bind<AddMatiesView>().To<AddMatiesMediator>();
        }
    }
}
