/*
 * Standalone context for a tournament debug screen. It binds popup data and signals, a coroutine
 * service, a tournaments service singleton and the popup mediator before the base bindings. After
 * launching it dispatches a Launched event that its view listens for.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Views;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.injector.api;

namespace PirateKings.Framework
{
    public class TournamentDebugContext : BaseMvcsContext
    {
        private readonly TournamentDebugContextView _view;

        public TournamentDebugContext(TournamentDebugContextView view)
            : base(view, false)
        {
            _view = view;
        }

        protected override void MapBindings()
        {
            // These bindings carry no ToSingleton, so each injection creates a new instance.
            InjectionBinder.Bind<EmptyPopupData>().To<EmptyPopupData>();

            InjectionBinder.Bind<PopupClosedSignal>()
                .To<PopupClosedSignal>();

            InjectionBinder.Bind<ClosePopupRequestSignal>()
                .To<ClosePopupRequestSignal>();

            InjectionBinder.Bind<ICoroutineService>()
                .To<CoroutineService>()
                .ToSingleton();

            InjectionBinder.Bind<ITournamentsService>()
                .To<TournamentsService>()
                .ToSingleton();

            MediationBinder.Bind<TournamentPopupView>()
                .To<TournamentPopupMediator>();

            base.MapBindings();
        }

        public override void Launch()
        {
            base.Launch();
            // This is dispatched after base.Launch so listeners run once launch has finished.
            EventDispatcher.Dispatch(ContextEvents.Launched);
        }
    }
}
