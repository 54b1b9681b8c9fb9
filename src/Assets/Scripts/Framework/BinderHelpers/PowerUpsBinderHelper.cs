/*
 * Wires the power-up feature into a context. It binds a cross-context buy signal, objects taken
 * from the gameplay view, an event bus, icon data, three mediators and two signal-to-command
 * mappings, and then registers the power-up manager singleton. Bindings that rely on the view read
 * its fields once, at bind time.
 */
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Game.Events;

namespace PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers
{
    public static class PowerUpsBinderHelper
    {
        public static void BindPowerUpFeature(BaseMvcsContext context, GameplayContextView view)
        {
            // Removing any earlier binding first lets this cross-context signal be rebound without
            // clashing with one already registered by another context or an earlier call.
            context.injectionBinder.Unbind<BuyPowerupButtonClickSignal>();
            context.injectionBinder.Bind<BuyPowerupButtonClickSignal>()
                .ToSingleton().CrossContext();

            // ToValue binds the instance the view already holds rather than creating a new one.
            context.injectionBinder.Bind<PowerupFxManager>()
                .ToValue(view.PowerupFxManager)
                .ToSingleton();

            context.injectionBinder
                .Bind<IPowerupsEventBus>()
                .To<PowerupsEventBus>()
                .ToSingleton();

            // Icon data is built once here from the view's sprite config and shared as a single
            // value.
            context.injectionBinder
                .Bind<PowerupIconsData>()
                .ToValue(new PowerupIconsData(view.PowerupSpritesConfig))
                .ToSingleton();

            context.mediationBinder
                .Bind<PowerupsIndicatorView>()
                .To<PowerupsIndicatorMediator>();

            context.mediationBinder
                .Bind<PowerupStoreView>()
                .To<PowerupStoreMediator>();

            context.mediationBinder
                .Bind<PowerupStoreItemView>()
                .To<PowerupStoreItemMediator>();

            // Dispatching the shared buy signal, from any context that holds it, runs
            // BuyPowerupCommand.
            context.commandBinder
                .Bind<BuyPowerupButtonClickSignal>()
                .To<BuyPowerupCommand>();

            context.commandBinder
                .Bind<GetDoubleHitPowerupSignal>()
                .To<DoubleHitRvPowerupCommand>();

            RegisterPowerupsManager(context);
        }

        private static void RegisterPowerupsManager(BaseMvcsContext context)
        {
            context.injectionBinder
                .Bind<IPowerupManager>()
                .To<PowerupManager>()
                .ToSingleton();

            context.AddToDisposablesList<IPowerupManager>();
        }
    }
}
