/*
 * Plays a rewarded video, then grants its reward either through a real server request or through a
 * response built locally from the triggering signal. Execute retains the command, locks input to
 * UI-only, subscribes to the incentive manager's close and completion events and starts playback,
 * then waits for those events. A close without completion shows a failure message and fails. A
 * completion is routed by the wooden-chest login flag, the signal's MakeRealRequest flag and its
 * placement to one reward handler. Each reward handler ends in Release, and Release and Fail both
 * take down the background, loader, input lock and event subscriptions.
 */
using System;
using MideRel;
using MideRel.Logs;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using PirateKings.Framework.Signals.IncentiveReward;
using strange.extensions.command.impl;
using PirateKings.Framework.Helpers;
using PirateKings.Game.Events;
using PirateKings.Framework.Services;
using PirateKings.Managers.IncentiveManager;


namespace PirateKings.Framework.Commands.IncentiveReward
{
    public class FakePlayIncentiveVideoCommand: Command
    {
        /// <summary>
        /// Display duration passed to every simple text popup this command shows.
        /// </summary>
        private const int MESSAGE_SHOW_TIME = 3;
        /// <summary>
        /// Passed as the retry argument of the real chest request, so that request always reports
        /// zero retries.
        /// </summary>
        private const int RETRY_COUNT = 0;
        private const float STEAL_HINT_SINK_TIME = 3f;

        [Inject]
        public ICoroutineService CoroutineService { get; set; }
        [Inject]
        public CKMClient CkmClient { get; set; }
    	[Inject]
		public IPopupManager PopupManager { get; set; }
        [Inject]
        public IActionPopupManager ActionPopupManager { get; set; }
        [Inject]
		public IIncentiveManager IncentiveManager { get; set; }
        [Inject]
        public SlotMachine SlotMachine { get; set; }
    	[Inject]
		public FakePlayIncentiveVideoSignal SourceSignal { get; set; }
        
        /// <summary>
        /// Handle returned by LockInput; UnlockInput needs this same object to lift the lock.
        /// </summary>
        private InputLockObject _inputLock;

        public FakePlayIncentiveVideoCommand()
        {
            
        }

        public override void Execute()
        {
            // Retain keeps the command alive after Execute returns, because the outcome arrives
            // later through video events and must end with Release or Fail.
            Retain();
            LockAllInput();
            SubscribeOnVideoManagerEvents();
            // No placement name is passed, unlike the non-fake command, which passes the
            // placement's name.
            IncentiveManager.PlayVideo(null);
            
        }

        public override void Release()
        {
            // Both Release and Fail run the same teardown after the base call, so every exit path
            // removes the UI, unlocks input and unsubscribes.
            base.Release();
            DismissCommandElements();
        }

        public override void Fail()
        {
            base.Fail();
            DismissCommandElements();
        }
        
        #region VideosLogic
    
        private void DismissCommandElements()
        {
            PopupManager.HideBackground();
            PopupManager.HideLoader();
            ReleaseInputLock();
            UnsubscriveFromVideoManagerEvents();
        }

        private void LockAllInput()
        {
            // UGuiOnly mode leaves UI input active while other input is blocked during the video.
            _inputLock =
		        MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Vatch Free Video", "Watch video", false));
        }

        private void ReleaseInputLock()
        {
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }
		
	    private void SubscribeOnVideoManagerEvents()
        {
			// Removing each handler before adding it keeps exactly one subscription, even if this
			// runs more than once on the same instance.
			IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
			IncentiveManager.RewardedVideoClosed += OnVideoClosed;
			IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
			IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
        }

        private void UnsubscriveFromVideoManagerEvents()
        {
            IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
            IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
        }

        void OnVideoClosed(bool gotVideoCompletedCallback)
        {
            // The background and loader cover the wait between the video closing and the reward
            // handler finishing; teardown hides them again.
            PopupManager.ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack, true, false);
            PopupManager.ShowLoader();
	        JellySingletonHolder<AudioManager, AudioManager>.Instance.RestorePreviousMusicVolume();
            // When the completion callback has fired, OnVideoWatchedCompletely owns the rest of
            // the flow, so this handler stops here.
            if (gotVideoCompletedCallback)
            {
                return;
            }

            JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Timeout video: Did not watch entire video", "Main");
            
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.FailedIncentiveReward, false, MESSAGE_SHOW_TIME);
            
            // Fail runs the shared teardown, which also unsubscribes both handlers.
            Fail();
        }

        void OnVideoWatchedCompletely(int watchedVideosCount, IronSourcePlacement placement)
        {
			JellyLog.Log("[IncentiveManager] Video watched completely, updating count\nCurrent count {0}", LogLevelType.Trace, IncentiveManager.VideosCompleted);
		    JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Timeout video: Watched entire video", "Main");
		    
		    // With the wooden-chest flag off, a completed video grants nothing here and the
		    // command just releases.
		    bool isWoodenChestEventActive = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
	        
	        if (!isWoodenChestEventActive)
	        {
		        Release();
		        return;
	        }

	        if (isWoodenChestEventActive)
	        {
		        if (SourceSignal.MakeRealRequest)
		        {
			        // A real request goes to the server with the FakeRV placement and is handled
			        // as a chest reward whatever the signal's placement is.
			        CkmClient.ReceiveVideoOfferChest(RETRY_COUNT, RewardedVideoPlacementType.FakeRV, OnReceiveVideoOfferChestServerCallback);
		        }
		        else
		        {
			        // The locally built response is passed to the handler that matches the
			        // signal's placement, so no server round trip happens.
			        VideoBonusClaimResponse response = IncentiveVideoFakeResponseHelper.CreatePiratePrizeFromFakeSignal(SourceSignal);

			        switch (SourceSignal.Placement)
			        {
				        case RewardedVideoPlacementType.DailyBonusRV:
					        OnReceiveDailyBonusServerCallback(response);
					        break;
				        case RewardedVideoPlacementType.StealRV:
					        OnReceiveIslandStealHint(IncentiveVideoFakeResponseHelper.CreateVideoStealIslandHintResponse(SourceSignal));
					        break;
				        case RewardedVideoPlacementType.DoubleHitPowerupRV:
					        // The double-hit placement needs no response data; it only reports
					        // success on the gameplay event bus.
					        JellyServiceLocator.GameplayEventBus.ReportDoubleHitPowerupRvWatched(true);
					        Release();
					        break;
				        default:
					        // Any other placement, such as MainscreenRV, is treated as a chest
					        // reward.
					        OnReceiveVideoOfferChestServerCallback(response);
					        break;
			        }
			        
		        }
	        }
		    
		    
		}

        void OnReceiveVideoOffer(VideoBonusClaimResponse response)
        {
            // A null or invalid response shows the failure popup but ends with Release, not Fail.
            if (response == null ||
                !response.IsValid)
            {
            	JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.FailedIncentiveReward, false, MESSAGE_SHOW_TIME);
                Release();
                return;
            }

            if (response.IncentivizedResults != null)
            {
                foreach (CashKingDuple incentiveData in response.IncentivizedResults)
                {
                    if (incentiveData == null)
                        continue;
                    // Null entries in the result list are skipped; each remaining one is only
                    // written to the trace log.
                    JellyServiceLocator.TraceLogManager.WriteEntry($"Incentive bonus {incentiveData.Type}: {incentiveData.Amount}", "Main");
                }
            }
            
            // The remaining count is always recorded against MainscreenRV here, whatever placement
            // started the video.
            IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, RewardedVideoPlacementType.MainscreenRV);
            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
            
            byte spinAmount = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;
            // The second argument adds a plural suffix: a spin value of 1 gives an empty string, a
            // value of 3 gives "s".
            object[] messageArguments = {spinAmount, spinAmount > 1 ? "s" : string.Empty};
            // Release runs teardown before the success popup, so that popup is not blocked by the
            // input lock or covered by the dark background.
            Release();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.GotIncentiveReward, false, MESSAGE_SHOW_TIME, messageArguments);
        }

		void OnReceiveVideoOfferChestServerCallback(VideoBonusClaimResponse response)
        {
            Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
            
            // A response with no Prize counts as invalid, because the chest popup needs that
            // prize.
            if (response == null ||
                !response.IsValid || response.Prize == null)
            {
                Debugger.Log("Got invalid Incentive server response!", Debugger.LogLevelType.Log);
				JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.FailedIncentiveReward, false, MESSAGE_SHOW_TIME);
                Release();
                return;
            }

            // Teardown first hides the background and loader and unlocks input, then the chest
            // popup is shown.
            Release();
            
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowIncentiveChestPopup(response);
        }
        

	    #endregion
	    
	    #region VideosUpdateLogic

	    private void OnReceiveIslandStealHint(Assets.Scripts.Web_Service.ServerObjects.Responses.VideoStealIslandHintResponse response)
	    {
		    Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
		    // The steal placement's remaining count comes from the response's steal-hint cap
		    // rather than from a general video count.
		    IncentiveManager.UpdateRemaningVideosToday(response.RemainingStealHintRVCap, SourceSignal.Placement);
		    ActionPopupManager.Hide();
		    int stealHintIslandIndex = response.StealHint.IslandIndex;
		    // The hinted island index selects one entry of StealIslands; that island sinks over
		    // the three-second sink time.
		    JellySingletonHolder<IslandManager, IslandManager>.Instance.StealIslands[stealHintIslandIndex].SinkIsland(false, STEAL_HINT_SINK_TIME);

		    // HideStealButton is a coroutine, so it is run through the coroutine service rather
		    // than called directly.
		    CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.HideStealButton(stealHintIslandIndex));
		    Release();
	    }

	    void OnReceiveDailyBonusServerCallback(VideoBonusClaimResponse response)
	    {
		    // The response's numeric placement type is cast back to the enum to choose which
		    // counter to update.
		    IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);
		    SlotMachine.HandleGlow.SetHandleGlowVisibility(false);
		    // The glow is turned off first, then a free spin is triggered with the RV free-spin
		    // button state as the reward.
		    SlotMachine.TapSpin(true, SlotMachineButton.ButtonState.RVFreeSpin);
		    Release();
	    }
	    

	    #endregion
    }
}
