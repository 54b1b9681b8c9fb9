/*
 * Stands in for the rewarded-video manager without an ad network: videos are always reported
 * available, no cap is ever reached, and PlayVideo finishes each video after
 * CoroutineService.WaitFor with a delay argument of 1, raising RewardedVideoClosed and then
 * VideoWatchedCompletely. Remaining-video counts and the spin award are read from the stored login
 * response at construction, so that response must exist first. RegisterGameLoad shows popups for
 * incentive rewards in the cached login response and in each later server response.
 */
using System;

using MideRel;
using MideRel.Extensions;

using PirateKings.Framework.Services;


namespace PirateKings.Managers.IncentiveManager
{
    public class FakeIncentiveManager : IIncentiveManager
    {

        const int MESSAGE_SHOW_TIME = 3;


        int _remainingVideosToday;


        public FakeIncentiveManager()
        {
            SetReachedMaxCapAtLogin();
            _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
            // VideoSpinAward is fixed from the login response; nothing else here changes it.
            VideoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;
        }


        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        public event Action<bool> RewardedVideoClosed;

        public event Action<int, IronSourcePlacement> VideoWatchedCompletely;

        public event Action<IronSourceError> RewardedVideoShowFailEvent;

        public event Action<bool> IsVideosAvailableChanged;

        public bool WasVideoAvilableInSession { get; set; }

        /// <summary>
        /// Always true, so callers can offer videos without waiting for an availability event;
        /// IsVideosAvailableChanged is never raised here.
        /// </summary>
        public bool IsVideosAvailable
        {
            get
            {
                return true;                
            }
        }

        /// <summary>
        /// This cap and the four below are always false, so every placement can play videos without
        /// limit.
        /// </summary>
        public bool ReachedMainscreenRVMaxCap
        {
            get
            {

                return false;

            }
        }

        public bool ReachedOutOfSpinsRVMaxCap { get { return false; } }

        public bool ReachedDailyBonusRVMaxCap { get { return false; } }

        public bool ReachedSpinBottleRVMaxCap { get { return false; } }

        public bool ReachedStealRVMaxCap
        { 
            get { return false; }
        }

        public int VideosCompleted { get; private set; }

        public int VideoSpinAward { get; private set; }

        public bool IsPlayingVideo { get; private set; }

        public int VideoRequestFailures { get; private set; }

        public int VideosRequested { get; private set; }

        public int VideosAvailable { get; private set; }

        public void Initialize()
        {          
        }

        public void ResetVideoAnalytics()
        {
            // Requested restarts at 1, as in IncentiveManager's reset.
            VideosRequested = 1;
            VideosCompleted = 0;
            VideoRequestFailures = 0;
        }

        public void ShowOfferWall(string triggerOrigin)
        {            
        }

        public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = RewardedVideoPlacementType.MainscreenRV)
        {
            // Only the count is stored; the placement argument is ignored.
            _remainingVideosToday = videosCount;
        }

        public void PlayVideo(string placement = null)
        {
            // Stays true until the delayed callback below clears it.
            IsPlayingVideo = true;

            // After the wait, the close event is raised with true before the completion event, the
            // same order IncentiveManager uses when the reward arrived before the close.
            CoroutineService.WaitFor(() => 
            {
                IsPlayingVideo = false;

                RewardedVideoClosed.SafeInvoke(true);

                // Incremented before reporting, so the first played video reports 1.
                VideosCompleted++;
                IronSourcePlacement fakePlacement = CreateFakePlacement();
                VideoWatchedCompletely.SafeInvoke(VideosCompleted, fakePlacement);
            }, 1);            
        }


        /// <summary>
        /// Gives listeners a non-null placement with a reward amount of 1, since no ad network
        /// supplies one.
        /// </summary>
        IronSourcePlacement CreateFakePlacement()
        {

            string fakeName = "Fake placement";
            string fakeReward = "Fake reward";
            int fakeRewardAmount = 1;

            var fakePlacement = new IronSourcePlacement(fakeName, fakeReward, fakeRewardAmount);
                                                            
            return fakePlacement;
        }


        void SetReachedMaxCapAtLogin()
        {

            var mainscreenRVActive = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;

            if (mainscreenRVActive)
            {
                _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
            }
            else
            {
                _remainingVideosToday = LoginResponseContainer.LoginResponse.RemainingVideoBonuses;
            }        

        }

        public void RegisterGameLoad()
        {
            // Rewards already in the cached login response are shown first, then later responses
            // are handled as they arrive; each call adds another handler.
            if (LoginResponseContainer.LoginResponse != null)
            {
                OnServerResponse(LoginResponseContainer.LoginResponse);
            }

            JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;
        }


        void OnServerResponse(BaseServerResponse serverResponse)
        {

            // Responses without incentive results are ignored.
            if (serverResponse.IncentivizedResults != null && serverResponse.IncentivizedResults.Length > 0)
            {

                foreach (var incentive in serverResponse.IncentivizedResults)
                {

                    var parameters = new object[2];

                    parameters[0] = incentive.Amount;
                    parameters[1] = incentive.Type;

                    // The spin bar is refreshed from the response's player state once per reward
                    // entry, and each reward gets its own popup showing amount and type for
                    // MESSAGE_SHOW_TIME.
                    SpinBar.Instance.UpdateSpinsBarVisual(serverResponse.PlayerState.Spins);
                    GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.GotIncentiveReward, false, MESSAGE_SHOW_TIME, parameters);

                }

                // All rewards in the response are logged together after the popups.
                AnalyticsManager.LogIncentiveRewards(serverResponse.IncentivizedResults, string.Empty, true);

            }

        }

        /// <summary>
        /// Overload taking an integer placement; it does nothing.
        /// </summary>
        public void UpdateRemaningVideosToday(int videosCount, int placement = 0) { }

    }

}
