/*
 * Registers the pirate quests manager as a singleton, maps the quest item view to its mediator,
 * then resolves the manager and initializes it once all bindings exist.
 */
using PirateKings.Assets.Scripts.Framework.Mediators;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Views;
using PirateKings.Framework;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;

namespace PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers
{
	public static class PirateQuestsBindingHelper
	{
		public static void BindPirateQuestsFeature(BaseMvcsContext context)
		{
			context.InjectionBinder.Bind<IPirateQuestsManager>()
				.To<PirateQuestsManager>()
				.ToSingleton();


			context.AddToDisposablesList<IPirateQuestsManager>();

			// Mediators

			context.MediationBinder
				.Bind<QuestItemView>()
				.To<QuestItemMediator>();

			// Finale

			var questsManager = context.GetInstance<IPirateQuestsManager>();
			// Initialize runs on the singleton instance, which is the same one that later
			// injections receive.
			questsManager.Initialize();
		}
	}
}
