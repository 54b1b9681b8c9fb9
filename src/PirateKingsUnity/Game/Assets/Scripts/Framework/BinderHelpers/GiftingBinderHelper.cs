/*
 * Binds the gifting feature into a context. Gift data can be registered and later removed
 * separately as a cross-context singleton. The main method always maps the open-gifting signal.
 * Only when gifting is enabled does it add the shield signal, event bus, manager, image loader,
 * five mediators and two commands, putting the manager on the disposables list last.
 */
using PirateKings.Framework.Commands.Gifting;
using PirateKings.Framework.Mediators.Gifting;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Framework.Views.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Gifting;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Views;
using PirateKings.Assets.Scripts.Framework.Mediators.Gifting;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;

namespace PirateKings.Framework.BinderHelpers
{
	public static class GiftingBinderHelper
	{
		public static void BindGiftsFeatureData(BaseMvcsContext context)
		{
			context.InjectionBinder.RegisterCrossContextSingleton<GiftDataManager>();
		}

		public static void UnBindGiftsFeatureData(BaseMvcsContext context)
		{
			// Also removes the cross-context shield signal that BindGiftingFeature registers.
			context.InjectionBinder.Unbind<GiftDataManager>();
			context.InjectionBinder.Unbind<SendFourthShieldSignal>();
		}

		public static void BindGiftingFeature(BaseMvcsContext context, bool giftingEnabled)
		{
			if (giftingEnabled)
			{
				context.CommandBinder
					.Bind<OpenGiftingViewSignal>()
					.To<OpenGiftingViewCommand>();
			}
			else
			{
				// With gifting off the signal is still registered, but no command is attached to
				// it.
				context.CommandBinder
					.Bind<OpenGiftingViewSignal>();
			}

			if (!giftingEnabled)
			{
				return;
			}

			context.InjectionBinder
				.Bind<SendFourthShieldSignal>()
				.ToSingleton().CrossContext();

			context.InjectionBinder.Bind<IGiftingEventBus>()
				.To<GiftingEventBus>()
				.ToSingleton();

			context.InjectionBinder
				.Bind<IGiftingManager>()
				.To<GiftingManager>()
				.ToSingleton();

			// This is bound without ToSingleton, so each injection gets a new loader.
			context.InjectionBinder
				.Bind<GiftBoxImageLoader>()
				.To<GiftBoxImageLoader>();

			context.MediationBinder
				.Bind<GiftingIndicatorView>()
				.To<GiftingIndicatorMediator>();

			context.MediationBinder
				.Bind<GiftsView>()
				.To<GiftsMediator>();

			context.mediationBinder
				.Bind<SendGiftsView>()
				.To<SendGiftsMediator>();

			context.MediationBinder
				.Bind<ClaimGiftsView>()
				.To<ClaimGiftsMediator>();

			context.MediationBinder
				.Bind<GiftForClaimView>()
				.To<GiftForClaimMediator>();

			context.CommandBinder
				.Bind<ClaimGiftSignal>()
				.To<ClaimGiftCommand>();

			// The shield signal is a cross-context singleton, so dispatching it from another
			// context runs SendFourthShieldCommand here.
			context.CommandBinder
				.Bind<SendFourthShieldSignal>()
				.To<SendFourthShieldCommand>();


			context.AddToDisposablesList<IGiftingManager>();
		}
	}
}
