/*
 * Plays a rewarded video for one placement and, once it is watched completely, claims that
 * placement's reward from the server. Execute checks availability, locks all input, subscribes to
 * close, completion and show-failure events, shows the loader, plays one frame later and arms a
 * timeout. RequestVideoOffer then picks the server call and callback by placement. Callbacks
 * validate responses, retry backoff errors up to three times, apply the reward, log analytics and
 * trace entries, and Release. An early close, show failure, timeout or invalid response shows a
 * message and Fails, and both paths share one teardown.
 */
using System.Collections;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using Assets.Scripts.Managers;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Logs;
using PirateKings.Framework.Services;
using PirateKings.GUI.Darkbackground;
using strange.extensions.command.impl;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using MideRel;
using IncentiveTrigger = PirateKings.Managers.Analytics.IncentiveTrigger;
using PirateKings.Input;
using PirateKings.Game.Events;

namespace PirateKings.Framework.Commands.IncentiveReward
{
	public class PlayIncentiveVideoCommand : Command
	{
		private const int MESSAGE_SHOW_TIME = 3;
		/// <summary>
		/// Backoff responses are retried while the counter is at most this value, so the fourth
		/// backoff in a row is no longer retried.
		/// </summary>
		private const int BACKOFF_RETRIES_COUNT = 3;
		/// <summary>
		/// Delay handed to CoroutineService.WaitFor before TimeOut runs if no close event has
		/// arrived.
		/// </summary>
		private const int COMMAND_TIMEOUT_TIME = 7;
		private const float STEAL_HINT_SINK_TIME = 3f;
		
		[Inject]
		public ICoroutineService CoroutineService { get; set; }
		[Inject]
		public IPopupManager PopupManager { get; set; }
        [Inject]
		public IActionPopupManager ActionPopupManager { get; set; }
        [Inject]
		public BuyPowerupButtonClickSignal BuyPowerupButtonClickSignal { get; set; }
        [Inject]
		public IIncentiveManager IncentiveManager { get; set; }
        [Inject]
		public CKMClient CkmClient { get; set; }
        [Inject]
		public GUIManager GuiManager { get; set; }
        [Inject]
        public AudioManager AudioManager { get; set; }
        [Inject]
		public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
        [Inject]
        public SlotMachine SlotMachine { get; set; }
		[Inject]
		public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }
		
		/// <summary>
		/// Cleared for the out-of-spins trigger, where this command never shows its own background,
		/// so HideBackground leaves the existing screen alone.
		/// </summary>
		private bool _shouldHideBackground = true;
		private InputLockObject _inputLock;
		/// <summary>
		/// Counts backoff responses across both validity checks; it is also sent with chest
		/// requests and sets each retry's delay in seconds.
		/// </summary>
		private int _backoffCounter;
		/// <summary>
		/// Set once the video closes, so a timeout that still fires afterward does nothing.
		/// </summary>
		private bool _videoClosed;
		/// <summary>
		/// Stopped both when the video closes and in teardown, so the timeout cannot fail a command
		/// that has already finished.
		/// </summary>
		private Coroutine _timeOutCoroutine;

		public override void Execute()
		{
			Retain();
			// An unavailable video fails right away, before input is locked or any event is
			// subscribed.
			bool availableVideos = CheckIfVideoAvailable();
			if (!availableVideos)
			{
				Fail();
				return;
			}
			LockAllInput();
			SubscribeOnVideoManagerEvents();
			SubscribeToOnRewardedVideoShowFailEvent();
			CoroutineService.StartCoroutine(PlayVideoWithBackgourndAndLoader());
			// The timeout starts together with playback and only OnVideoClosed or teardown stops
			// it.
			_timeOutCoroutine = CoroutineService.WaitFor(TimeOut, COMMAND_TIMEOUT_TIME);
			
		}
		
		
		
		private bool CheckIfVideoAvailable()
		{
			// Both the global availability flag and the placement's own cap check must pass.
			bool availableVidos = IncentiveManager.IsVideosAvailable;
			// Despite its name, this holds true when the placement has not reached its cap; for
			// example, a StealRV whose cap is reached gives false and the command fails.
			bool placementCapped = false;
			switch (PlayVideoSignal.Placement)
			{
				case RewardedVideoPlacementType.MainscreenRV:
					placementCapped = !IncentiveManager.ReachedMainscreenRVMaxCap;
					break;
				case RewardedVideoPlacementType.DailyBonusRV:
					placementCapped = !IncentiveManager.ReachedDailyBonusRVMaxCap;
					break;
				case RewardedVideoPlacementType.OutOfSpinsRV:
					placementCapped = !IncentiveManager.ReachedOutOfSpinsRVMaxCap;
					break;
				case RewardedVideoPlacementType.StealRV:
					placementCapped = !IncentiveManager.ReachedStealRVMaxCap;
					break;
				case RewardedVideoPlacementType.DoubleHitPowerupRV:
					// Double-hit videos have no per-placement cap, so only global availability
					// applies.
					placementCapped = true;
					break;
				default:
					// An unknown placement leaves the flag false, so the command fails.
					Debugger.Log("Invalid Video Placement type", Debugger.LogLevelType.Warn);
					break;
			}
			bool toReturn = availableVidos && placementCapped;
			
			return toReturn;
		}

		private IEnumerator PlayVideoWithBackgourndAndLoader()
		{
			if (PopupManager != null)
			{
				SetBackground();
				PopupManager.ShowLoader();
			}
			// Waiting one frame lets the background and loader appear before the video starts.
			yield return null;
			PlayVideo();
		}

		private void PlayVideo()
		{
			RewardedVideoPlacementType placementType = PlayVideoSignal.Placement;
			// The placement enum's name is passed as the placement string to the incentive
			// manager.
			IncentiveManager.PlayVideo(placementType.ToString());
		}

		private void TimeOut()
		{
			if (_videoClosed)
			{
				return;
			}
			Debugger.Log("No Video Closed event received for PlayIncentiveVideoCommand, resulting in Timeout", Debugger.LogLevelType.Error);
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			Fail();
		}
		
		private void HideBackground()
		{
			if (_shouldHideBackground)
			{
				PopupManager.HideBackground();
			}
		}

		#region VideosLogic

		private void LockAllInput()
		{
			// InputMode.None blocks all input, including UI, while the video plays.
			_inputLock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "Watch Free Video", "Watch video", false));
		}
		
		private void ReleaseInputLock()
		{
			MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		}
		
		private void SubscribeOnVideoManagerEvents()
		{
			// Each handler is removed before being added so a single subscription remains.
			IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
			IncentiveManager.RewardedVideoClosed += OnVideoClosed;
			
			IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
			IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
		}

		private void SubscribeToOnRewardedVideoShowFailEvent()
		{
			IncentiveManager.RewardedVideoShowFailEvent += OnRewardedVideoShowFailEvent;
		}

		private void UnsubscriveFromVideoManagerEvents()
		{
			IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
			IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
		}

		private void UnubscribeToOnRewardedVideoShowFailEvent()
		{
			IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
		}


		/// <summary>
		/// A video that could not be shown fails the command and, for double-hit, reports that no
		/// video was watched.
		/// </summary>
		private void OnRewardedVideoShowFailEvent(IronSourceError ironSourceError)
		{
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			if (PlayVideoSignal.Placement == RewardedVideoPlacementType.DoubleHitPowerupRV)
			{
				JellyServiceLocator.GameplayEventBus.ReportDoubleHitPowerupRvWatched(false);
			}
			Fail();
		}
        
		void OnVideoClosed(bool gotVideoCompletedCallback)
		{
			// The timeout is cancelled first, since a close event proves the video flow responded.
			CoroutineService.StopCoroutine(_timeOutCoroutine);
			_videoClosed = true;
			if (AudioManager != null)
			{
				AudioManager.RestorePreviousMusicVolume();
			}
			// A completed video continues in OnVideoWatchedCompletely, so nothing else is done
			// here.
			if (gotVideoCompletedCallback)
			{
				return;
			}
			MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("Timeout video - Did not watch entire video", "Main");
			if (GuiManager != null)
			{
				GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.FailedIncentiveReward, false, MESSAGE_SHOW_TIME);
			}
			
			// Analytics records an unsuccessful end with no provider or counts.
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, null, false, null);
			
			if (PlayVideoSignal.Placement == RewardedVideoPlacementType.DoubleHitPowerupRV)
			{
				JellyServiceLocator.GameplayEventBus.ReportDoubleHitPowerupRvWatched(false);
			}
			
			Fail();
		}

		void OnVideoWatchedCompletely(int watchedVideosCount, IronSourcePlacement ironSourcePlacement)
		{
			OnVideoWatchedCompletelyLogs();
			// The reward request starts right after logging; the backoff counter is still 0 on
			// this first call.
			RequestVideoOffer();
		}
		
		private void OnReceiveDailyBonusRVServerCallback(VideoBonusClaimResponse response)
		{
			// A false result means the validity check has already scheduled a retry or failed the
			// command, so this handler only returns.
			bool isRequestValid = CheckIfResponseValid(response);
			if (!isRequestValid)
			{
				return;
			}
			
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, response.TotalVideosWatched, response.AdProvider, true, response.RemainingVideoBonuses);

			IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);

	        HideBackground();
	        // The daily bonus reward is a free spin triggered on the slot machine.
	        SlotMachine.TapSpin(true, SlotMachineButton.ButtonState.RVFreeSpin);
	        Release();

		}

		private void OnDailyBounsRVFail()
		{
			// Runs from Fail for every placement but acts only for the daily bonus, restoring the
			// slot machine button.
			if (PlayVideoSignal.Placement != RewardedVideoPlacementType.DailyBonusRV)
			{
				return;
			}
				
			SlotMachine.ShowAndUpdateButton();
		}

		void OnReceiveWoodenChestServerCallback(VideoBonusClaimResponse response)
		{
			bool isRequestValid = CheckIfResponseValid(response);
			if (!isRequestValid)
			{
				return;
			}
			IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, response.TotalVideosWatched, response.AdProvider, true, response.RemainingVideoBonuses);
			
			// Analytics and trace logs are both written before the chest popup opens.
			LogRecivedChest(response.Prize);
			TraceLogRecivedChest(response.Prize);
			
			HideBackground();
			
			// Here the chest popup is shown before Release, and the teardown does not hide the
			// background.
			GuiManager.ShowIncentiveChestPopup(response);
			
			Release();
		}

		bool CheckIfResponseValid(VideoBonusClaimResponse response)
		{
			// Backoff: attempts 1 to 3 schedule a retry after 1, 2 and 3 seconds and return false
			// without failing; the fourth backoff makes the counter 4, which exceeds 3, so the
			// response falls through to the normal validity check below.
			if (response.ErrorCode == ErrorCodeType.Backoff)
			{
				_backoffCounter++;
				
				if (_backoffCounter <= BACKOFF_RETRIES_COUNT)
				{
					CoroutineService.StartCoroutine(RetryRequest());
					return false;
				}
			}
			
			Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
            
			// Valid means the server flag is set and a prize is present; this also applies to the
			// daily bonus, which does not read the prize.
			if (response.IsValid && response.Prize != null)
			{
				return true;
			}
			Debugger.Log("Got invalid Incentive server response!", Debugger.LogLevelType.Log);
            GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
            AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, null, false, null);
            if (PlayVideoSignal.Placement == RewardedVideoPlacementType.DoubleHitPowerupRV)
            {
	            JellyServiceLocator.GameplayEventBus.ReportDoubleHitPowerupRvWatched(false);
            }
            // Fail handles teardown; returning false tells the caller to stop.
            Fail();
			return false;
		}

        /// <summary>
        /// Same backoff and failure flow as the chest overload, but validity requires a steal hint
        /// instead of a prize.
        /// </summary>
        private bool CheckIfResponseValid(VideoStealIslandHintResponse response)
        {
            if (response.ErrorCode == ErrorCodeType.Backoff)
            {
                _backoffCounter++;
                
                if (_backoffCounter <= BACKOFF_RETRIES_COUNT)
                {
                    CoroutineService.StartCoroutine(RetryRequest());
                    return false;
                }
            }
			
            Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
            
            if (response.IsValid && response.StealHint != null)
            {
	            return true;
            }
            Debugger.Log("Got invalid Incentive server response!", Debugger.LogLevelType.Log);
            if (PlayVideoSignal.Placement == RewardedVideoPlacementType.DoubleHitPowerupRV)
            {
	            JellyServiceLocator.GameplayEventBus.ReportDoubleHitPowerupRvWatched(false);
            }
            
            GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
            AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, null, false, null);
            Fail();
            return false;
        }

        IEnumerator RetryRequest()
		{
			// The wait grows with the counter: one second after the first backoff, two after the
			// second, three after the third.
			yield return new WaitForSeconds(_backoffCounter);

			Debugger.Log("VideoBonusClaimResponse backoff retry: " + _backoffCounter, Debugger.LogLevelType.Log);
			// RequestVideoOffer is called again with the updated counter, so chest requests carry
			// the retry number.
			RequestVideoOffer();
		}

		private void RequestVideoOffer()
		{
			
			switch (PlayVideoSignal.Placement)
			{
				case RewardedVideoPlacementType.MainscreenRV:
					CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveWoodenChestServerCallback);
					break;
				case RewardedVideoPlacementType.DailyBonusRV:
					CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveDailyBonusRVServerCallback);
					break;
				case RewardedVideoPlacementType.OutOfSpinsRV:
					// Out-of-spins requests also send the funnel index from the signal.
					CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveWoodenChestServerCallback, PlayVideoSignal.OutOfSpinFunnelIndex);
					break;
				case RewardedVideoPlacementType.StealRV:
					// Steal and double-hit requests use their own endpoints and send no retry
					// count.
					CkmClient.ReceiveVideoOfferStealIslandHint(OnReceiveIslandStealHint);
					break;
				case RewardedVideoPlacementType.DoubleHitPowerupRV:
					CkmClient.ReceiveVideoOfferDoubleHitPowerup(OnReceiveDoubleHitPowerup);
					break;
					default:
					Debugger.Log("Invalid Video Placement type", Debugger.LogLevelType.Log);
					break;
			}
			
			
		}

		private void OnReceiveDoubleHitPowerup(BaseServerResponse response)
		{
			// An invalid double-hit response reports failure and fails without showing a popup or
			// retrying.
			if (!response.IsValid)
			{
				GameplayEventBus.ReportDoubleHitPowerupRvWatched(false);
				Fail();
				return;
			}
			
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, string.Empty, true, null);
			GameplayEventBus.ReportDoubleHitPowerupRvWatched(true);
			HideBackground();
			Release();

		}

		private void OnReceiveIslandStealHint(VideoStealIslandHintResponse response)
        {
            bool isRequestValid = CheckIfResponseValid(response);
            
            if (!isRequestValid)
            {
	            return;
            }

            // The steal-hint cap is cast to byte for the analytics call.
            AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, response.AdProvider, true, (byte)response.RemainingStealHintRVCap);
            
            IncentiveManager.UpdateRemaningVideosToday(response.RemainingStealHintRVCap, PlayVideoSignal.Placement);
            ActionPopupManager.Hide();
            HideBackground();
            int stealHintIslandIndex = response.StealHint.IslandIndex;
            // The hinted island sinks over the three-second sink time, and its steal button is
            // then hidden by a coroutine.
            JellySingletonHolder<IslandManager, IslandManager>.Instance.StealIslands[stealHintIslandIndex].SinkIsland(false, STEAL_HINT_SINK_TIME);

            CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.HideStealButton(stealHintIslandIndex));
            Release();
        }
        
        private void SetBackground()
        {
	        // For the out-of-spins trigger, no background is shown and the hide flag is cleared;
	        // all other triggers get the half-black background.
	        CheckIfToShowBackground();
	        CheckIfToSetBackgroundNotToColse();
        }

        private void CheckIfToShowBackground()
        {
	        if (PlayVideoSignal.Trigger == IncentiveTrigger.OutOfSpins)
	        {
		        return;
	        }
	        PopupManager.ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack, true, false);
        }

        private void CheckIfToSetBackgroundNotToColse()
        {
	        if (PlayVideoSignal.Trigger == IncentiveTrigger.OutOfSpins)
	        {
		        _shouldHideBackground = false;
	        }
        }

        #endregion

        #region Command stuff

        public override void Release()
		{
			base.Release();
			// Release does not hide the background; success handlers call HideBackground
			// themselves before releasing.
			DismissCommandElements();
		}

		public override void Fail()
		{
			base.Fail();
			// Fail hides the background (unless the out-of-spins flag blocks it), restores the
			// daily bonus button when relevant, then runs the shared teardown.
			HideBackground();
			OnDailyBounsRVFail();
			DismissCommandElements();
		}
        
        private void DismissCommandElements()
        {
	        // Teardown also stops the timeout, hides the loader, unlocks input and removes all
	        // three event handlers.
	        CoroutineService.StopCoroutine(_timeOutCoroutine);
	        PopupManager.HideLoader();
	        ReleaseInputLock();
	        UnsubscriveFromVideoManagerEvents();
	        UnubscribeToOnRewardedVideoShowFailEvent();
        }

        #endregion

        #region Logs

        private void OnVideoWatchedCompletelyLogs()
        {
	        JellyLog.Log("[IncentiveManager] Video watched completely, updating count\nCurrent count {0}", LogLevelType.Trace, IncentiveManager.VideosCompleted);
	        JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Watched entire video", "Main");
        }

        private void LogRecivedChest(ChestPrizeResponse response)
        {
	        // The chest is logged as a wooden chest from a video ad with no price; ChestID takes
	        // the prize's TotalReceived value.
	        RecivedChest toLog = new RecivedChest
	        {
		        PrizeType = (AnalyticsManager.PrizeType)response.PrizeType,
		        PrizeAmount = response.Amount,
		        ChestID = response.TotalReceived,
		        ChestType = AnalyticsManager.ChestType.Wooden.ToString(),
		        ChestPrice = null,
		        ChestTrigger = AnalyticsManager.ChestTrigger.VideoAd
	        };

	        // A chest that carries an avatar purchase is logged as an Avatar prize, whatever its
	        // original prize type.
	        if (response.BuyChestResponse != null)
	        {
		        toLog.PrizeType = AnalyticsManager.PrizeType.Avatar;
		        toLog.AvatarName = response.BuyChestResponse.PirateAvatar;
		        toLog.IsAvatarDuplicate = !response.BuyChestResponse.IsNew;
		        toLog.AvatarCreditsGained = response.BuyChestResponse.CreditAdded;
		        // Claimed credits and total credits are both taken from PirateCreditsAmount.
		        toLog.AvatarCreditsClaimed = response.BuyChestResponse.PirateCreditsAmount;
		        toLog.TotalAvatarCredits = response.BuyChestResponse.PirateCreditsAmount;
	        }
	        
	        AnalyticsManager.LogReceivedChest(toLog);
        }

        public void TraceLogRecivedChest(ChestPrizeResponse response)
        {
	        var prizeType = (AnalyticsManager.PrizeType)response.PrizeType;
	        // Currency-like prizes log the amount plus the player's new balance; avatar prizes log
	        // avatar details; any other type is only reported to the Unity console.
	        switch (prizeType)
	        {
		        case AnalyticsManager.PrizeType.Cash:
		        case AnalyticsManager.PrizeType.Spins:
		        case AnalyticsManager.PrizeType.Stars:
		        case AnalyticsManager.PrizeType.Shields:
		        case AnalyticsManager.PrizeType.Bonus_Coins:
			        long updatedAmount = TraceLogGetUpdatedAmount(prizeType, response.Amount);
			        TraceLogPrizeNotAvatar(response, updatedAmount);
			        break;
		        case AnalyticsManager.PrizeType.Avatar:
		        case AnalyticsManager.PrizeType.SpecialAvatar:
			        TraceLogPrizeAvatar(response.BuyChestResponse);
			        break;
		        default:
			        UnityEngine.Debug.Log("Not valid chest prize");
			        return;
	        }
        }
        
        long TraceLogGetUpdatedAmount(AnalyticsManager.PrizeType prizeType, long? bounsCoinsAmount)
        {
	        // Balances come from the client's latest player image, except bonus coins, which are
	        // computed locally.
	        var currentPlayer = CkmClient.LatestPlayerImage;
	        long toReturn = -1;
	        switch (prizeType)
	        {
		        case AnalyticsManager.PrizeType.Shields:
			        toReturn = currentPlayer.Shields;
			        break;
		        case AnalyticsManager.PrizeType.Bonus_Coins:
			        // Bonus coins are the slot machine count plus the prize: 120 coins and a 30
			        // prize give 150; a null prize makes the sum null, which becomes -1.
			        long? updatedBonusCoinsAmount = SlotMachine.CoinCount + bounsCoinsAmount;
			        toReturn = updatedBonusCoinsAmount ?? -1;
			        break;
		        case AnalyticsManager.PrizeType.Cash:
			        toReturn = currentPlayer.Cash;
			        break;
		        case AnalyticsManager.PrizeType.Spins:
			        toReturn = currentPlayer.Spins;
			        break;
		        case AnalyticsManager.PrizeType.Stars:
			        toReturn = currentPlayer.RankPoints;
			        break;
		        case AnalyticsManager.PrizeType.Avatar:
		        case AnalyticsManager.PrizeType.SpecialAvatar:
			        // Avatar types have no balance, so they keep the default of -1.
			        break;
		        default:
			        UnityEngine.Debug.Log("Not valid chest prize");
			        break;
	        }
	        return toReturn;
        }
        
        void TraceLogPrizeNotAvatar(ChestPrizeResponse response, long updatedAmount)
        {
	        string traceLog =
		        string.Format("Video watched completely, source: {0}, prizeType: {1}, prize amount: {2}, updated amount {3}",
			        PlayVideoSignal.Trigger,
			        (AnalyticsManager.PrizeType)response.PrizeType,
			        response.Amount,
			        updatedAmount);
	        JellyServiceLocator.TraceLogManager.WriteEntry(traceLog, "Main");
        }
        
        void TraceLogPrizeAvatar(BuyPirateAvatarResponse response)
        {
	        string traceLog =
		        string.Format("The user received a pirate avatar: id: {0}, source: {1}, current cash {2}, isNew: {3}, credits added {4}, total credits {5}",
			        response.PirateAvatar,
			        PlayVideoSignal.Trigger,
			        GuiManager.TopMenuCash.CurrentCash,
			        response.IsNew,
			        response.CreditAdded,
			        response.PirateCreditsAmount + response.CreditAdded);
	        JellyServiceLocator.TraceLogManager.WriteEntry(traceLog, "Main");
        }

        #endregion
    }
}
