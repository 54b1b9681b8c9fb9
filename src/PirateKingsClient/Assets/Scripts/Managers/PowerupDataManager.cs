/*
 * Fetches powerup data from the server, keeps it in PowerupsData, and notifies both the caller and
 * DataUpdated listeners; with powerups disabled it returns an empty OK response instead. A valid
 * server language change triggers a refetch, after which purchased powerups are activated.
 */
using MideRel;
using MideRel.Extensions;
using Object = System.Object;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.Events;
using System;

namespace PirateKings.Assets.Scripts.Managers
{
	public class PowerupDataManager
	{
        public event Action DataUpdated;

        [Inject]
        public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }

        [Inject]
        // ReSharper disable once UnassignedGetOnlyAutoProperty
        public CKMClient CkmClient { get; set; }

		public PowerupsDataResponse PowerupsData { get; private set; }

        [PostConstruct]
        public void RegisterToLanguageChange()
        {
            // Runs after injection, so GameplayEventBus is already set when subscribing.
            GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
        }

		/// Gets general powerup data like powerup categories and appropriate IdInStore from server
		public void GetPowerupData(Action<PowerupsDataResponse> callback)
		{
			if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
			{
				CkmClient.GetPowerups(response =>
				{
					PowerupsData = response;
                    callback.SafeInvoke(response);
                    DataUpdated.SafeInvoke();
				});
			}
			else
			{
				// Neither PowerupsData nor DataUpdated is touched here, and the callback is
				// invoked directly rather than through SafeInvoke.
				callback.Invoke(new PowerupsDataResponse { ErrorCode = ErrorCodeType.OK });
			}
		}

		private void OnServerLanguageSet(SetLanguageResponse response)
		{
			if (response.IsValid)
			{
				GetPowerupData(o => JellyServiceLocator.PowerupManager.ActivatePurchasedPowerUps());
			}
		}
    }
}
