using System;
using MideRel.Extensions;
using UniRx;

namespace PirateKings.Managers.Gifting
{
	/// <summary>
	/// Used to get the gifts data update and configure the sendable boxes.
	/// </summary>
	public class GiftDataManager
	{
		public event Action GiftDataReceived;
		private bool _isDataRequestInProgress; 

		[Inject]
		public CKMClient CkmClient { get; set; }

		public ReactiveProperty<bool> HasNewGifts { get; private set; }
		public GetGiftDataResponse GetGiftDataResponse { get; private set; }

		public GiftDataManager()
		{
			HasNewGifts = new ReactiveProperty<bool>(false);
		}

		/// <summary>
		/// Handles generic responses.
		/// Used to Check if the player has new gifts.
		/// </summary>
		private void HandleGenericResponse(BaseServerResponse response)
		{
			if (response.PlayerState != null)
				HasNewGifts.Value = response.PlayerState.HasNewGifts;
		}

		[PostConstruct]
		public void OnPostConstuct()
		{
			CkmClient.OnServerResponse += HandleGenericResponse;
		}

		/// <summary>
		/// Get the updated gifts data from server
		/// </summary>
		public void GetGiftData(Action<GetGiftDataResponse> callback = null)
		{
			if(LoginResponseContainer.LoginResponse.Variables.gifting_enabled)
			{
				if (_isDataRequestInProgress)
					return;

				_isDataRequestInProgress = true;
				CkmClient.GetGiftData((response) => 
				{
					if (response.IsValid)
					{
						GetGiftDataResponse = response;
						AnalyticsManager.SetGiftsSendableIds(response.GiftBoxes);
					}
					else
					{
						GetGiftDataResponse = null;
				  }

					callback.SafeInvoke(response);
					GiftDataReceived.SafeInvoke();
					_isDataRequestInProgress = false;
				});
			}
			else
			{
				callback.SafeInvoke(new GetGiftDataResponse() { ErrorCode = ErrorCodeType.OK });
			}
		}
	}
}
