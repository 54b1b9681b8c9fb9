/*
 * Sets up the tournaments feature in a context. It clears earlier manager and service bindings,
 * maps the counter view to its mediator, and binds the supplied FX manager and four signals as
 * singletons. It then attaches commands to three signals and binds the manager and a cross-context
 * service. The manager is resolved last and bootstrapped, so it is created only after every
 * binding it could be injected with exists.
 */
using PirateKings.Framework;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Framework.Views;
using PirateKings.Assets.Scripts.Framework.Commands.Tournaments;

namespace PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers
{
    public class TournamentsBindingHelper
    {
        public static void BindTournamentsFeature(BaseMvcsContext context,
            TournamentsFxManager fxManager)
        {
            // Clearing both interfaces first lets this method rebind them even if another context
            // or an earlier call already did.
            context.InjectionBinder.Unbind<ITournamentsService>();
            context.InjectionBinder.Unbind<ITournamentsManager>();

            // Mediators

            context.MediationBinder
                .Bind<TournamentCounterView>()
                .To<TournamentCounterMediator>();

            // Misc

            context.InjectionBinder
                .Bind<ITournamentsFxManager>()
                .ToValue(fxManager)
                .ToSingleton();

            context.InjectionBinder
                .Bind<TournamentClaimedReturnCrmNavSignal>()
                .ToSingleton();

            context.InjectionBinder
                .Bind<SkullReachedCounterSignal>()
                .ToSingleton();

            // This signal is bound as a singleton here and mapped to
            // ConsumeTournamentPointsCommand below, so every injected copy is the same signal that
            // triggers the command.
            context.InjectionBinder
                .Bind<ConsumeTournamentPointsSignal>()
                .ToSingleton();

            context.InjectionBinder
                .Bind<OpenTournamentLeaderboardFromCrmPopupSignal>()
                .ToSingleton();

            // Commands
            context.CommandBinder
                .Bind<ConsumeTournamentPointsSignal>()
                .To<ConsumeTournamentPointsCommand>();

            context.CommandBinder
                .Bind<ClaimTournamentPrizesSignal>()
                .To<ClaimTournamentPrizesCommand>();

            context.CommandBinder
                .Bind<OpenTournamentLeaderboardFromCrmPopupSignal>()
                .To<OpenTournamentLeaderboardFromCrmPopupCommand>();

            // Services

            context.InjectionBinder
                .Bind<ITournamentsManager>()
                .To<TournamentsManager>()
                .ToSingleton();

            context.InjectionBinder.Unbind<ITournamentsService>();
            context.InjectionBinder
                .Bind<ITournamentsService>()
                .To<TournamentsService>()
                .ToSingleton().CrossContext();

            context.AddToDisposablesList<ITournamentsManager>();
            context.AddToDisposablesList<ITournamentsService>();

            var manager = context
                .InjectionBinder
                .GetInstance<ITournamentsManager>();

            // BootstrapFeature is called on the same singleton instance that the rest of the
            // context will receive.
            manager.BootstrapFeature();
        }
    }
}
