/*
 * Binds the scene's wheel and bet-controls views by value and registers the wheel bets controller
 * as a singleton. It then queues that controller for start-up initialization instead of
 * initializing it here.
 */
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework;
using PirateKings.Framework.GameElements;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Web_Service.ServerObjects.Wheel;

namespace PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers
{
    public static class WheelBetsBindingHelper
    {
        public static void BindWheelBetFeature(BaseMvcsContext context,
            BetWheelsData betsWheelLoginData, PirateKingWheelView wheel,
            PirateKingsSpinBetControlsView betControls)
        {
            // The views are bound as existing instances, so everything injected with these
            // interfaces shares the objects passed in.
            context.InjectionBinder
                .Bind<IPirateKingsWheel>()
                .ToValue(wheel)
                .ToSingleton();

            context.InjectionBinder
                .Bind<IPirateKingsSpinBetControls>()
                .ToValue(betControls)
                .ToSingleton();

            context.InjectionBinder
                .Bind<IWheelBetsController>()
                .To<WheelBetsController>()
                .ToSingleton();

            context.AddToDisposablesList<IWheelBetsController>();


            // Resolving here creates the singleton now. The as-cast yields null when the
            // controller does not implement IInitializedOnStartService.
            var wheelController = context.InjectionBinder
                .GetInstance<IWheelBetsController>() as IInitializedOnStartService;

            context.AddToInitializeOnStartList(wheelController);
        }
    }
}
