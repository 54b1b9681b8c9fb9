/*
 * Binds the shared services needed before login as cross-context singletons, so contexts created
 * later inject the same instances. MapBindings first clears any existing bindings for those types
 * and the gifting data. It then builds and initializes the server client, and registers the
 * powerup data, friends, promo, gifting data and tournament bundle services. Some of these are
 * added to the base context's disposables list.
 */
using PirateKings.Framework.Signals.Attribution;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Managers.Friends;
using PirateKings.Game.Tournaments;
using strange.framework.api;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.BinderHelpers;
using PirateKings.Framework.Commands;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Framework
{
    public class PreloginContext : BaseMvcsContext
	{
		public PreloginContext(MonoBehaviour view) : base(view)
		{
		}

	    protected override void MapBindings()
        {
            // The attribution signal and its command are bound before the service bindings.
            BindSignals();
            MideRel.JellyServiceLocator.SetPreloginContext(this);
            // Unbinding every type before any rebinding means a rerun of this context replaces the
            // earlier cross-context instances instead of conflicting with them.
            injectionBinder.Unbind<CKMClient>();
            injectionBinder.Unbind<global::Assets.Scripts.Web_Service.ServerCommunicator>();
            injectionBinder.Unbind<PowerupDataManager>();
            injectionBinder.Unbind<IFriendsManager>();
            injectionBinder.Unbind<IPromoService>();
            injectionBinder.Unbind<ITournamentBundleLoader>();
            
            GiftingBinderHelper.UnBindGiftsFeatureData(this);
            

            BindCkmClient();
            injectionBinder.RegisterCrossContextSingleton<PowerupDataManager>();
            injectionBinder.RegisterCrossContextSingleton<IFriendsManager, FriendsManager>();
            injectionBinder.RegisterCrossContextSingleton<IPromoService, PromoService>();
            
            
            GiftingBinderHelper.BindGiftsFeatureData(this);
            AddToDisposablesList<IFriendsManager>();
            
            injectionBinder.RegisterCrossContextSingleton<ITournamentBundleLoader, TournamentBundleLoader>();
            AddToDisposablesList<ITournamentBundleLoader>();
        }
        
	    private void BindSignals() 
	    {
	        injectionBinder.Bind<SendAttributionDataSignal>().ToSingleton();
            commandBinder.Bind<SendAttributionDataSignal>().To<SendAttributionDataCommand>();
	    }

	    private void BindCkmClient()
        {
	        string baseAddress = MideRel.JellyServiceLocator.GameConfig.PirateKingsServerAddress;
	        // The server address comes from JellyServiceLocator.GameConfig, so the game config
	        // must be loaded before this runs.
	        var communicator =  new global::Assets.Scripts.Web_Service.SimpleRetryCommunicator(2, baseAddress, 1.5f, 5f);
	        // The communicator is registered before GetInstance creates the client, so it is
	        // already bound when the client is built.
	        injectionBinder.RegisterCrossContextSingleton<global::Assets.Scripts.Web_Service.ServerCommunicator>(communicator);
	        injectionBinder.RegisterCrossContextSingleton<CKMClient>();
	        // Resolving the client right away lets Initialize run now rather than waiting for the
	        // first injection.
	        CKMClient client = injectionBinder.GetInstance<CKMClient>();
	        client.Initialize();
	        AddToDisposablesList<CKMClient>();
	        AddToDisposablesList<global::Assets.Scripts.Web_Service.ServerCommunicator>();
        }
	}
}
