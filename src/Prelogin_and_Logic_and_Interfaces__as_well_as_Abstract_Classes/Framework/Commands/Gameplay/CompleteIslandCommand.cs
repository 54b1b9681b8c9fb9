/*
 * Moves the player from a finished island to the next one. It locks all input, sends a
 * complete-island request with friend ids, checks the response, and applies economy, tracking and
 * bet-wheel updates. Then it adjusts the wheel, plays the map-and-ship travel sequence, and runs
 * the treasure sequence, each as a step in one promise chain. The command keeps state shared
 * across the chain: the input lock, and the maximum bet multiplier captured before and after the
 * new wheel prices. It compares these two values at the end to decide whether to show a
 * new-multiplier popup. Any rejection in the chain unlocks input and fails the command.
 */
using System;
using Assets.Scripts.Managers;
using Assets.Scripts.Web_Service;
using MideRel;
using System.Collections;
using static MideRel.Utils.JBMonoHelper;
using PirateKings.Input;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.GameElements;
using PirateKings.Framework.Services;
using RSG;
using UnityEngine;
using PirateKings.Assets.Scripts.Framework.Signals.Gameplay.Islands;
using PirateKings.GUI;
using PirateKings.GUI.Side_Menus;
using PirateKings.Utils;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Gameplay
{
    public class CompleteIslandCommand : Command
    {
        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IPirateKingsWheel Wheel { get; set; }

        [Inject]
        public IWheelBetsController WheelBetsController { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public UserTrackingManager UserTrackingManager { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public CompleteIslandSignal SourceSignal { get; set; }
        
        [Inject]
        public CKMClient CkmClient { get; set; }
        
        
        private IMainMenuInteractionInterface SideMenuController => global::MideRel.JellyServiceLocator.MainMenuInterface;
        /// <summary>
        /// Set by LockInput; it is released at the end of NextIslandSequence and released again by
        /// UnlockInput when the chain finishes.
        /// </summary>
        private InputLockObject _inputLock;
        
        /// <summary>
        /// Captured before the request and compared with _maxMultiplierAfter, which is read once
        /// the new wheel prices are applied.
        /// </summary>
        private int _maxMultiplierBefore;
        private int _maxMultiplierAfter;
        
        public override void Execute()
        {
            // Retain keeps the command alive until DoneSuccess calls Release or DoneFail calls
            // Fail.
            Retain();
            LockInput();
            
            var friendIdList = GetFriendIds();
            
            _maxMultiplierBefore = WheelBetsController.CurrentMaxBetMultiplier;
            
            CkmClient
                .CompleteIslandRequest(friendIdList)
                .Then(ProcceedCompleteIslandResponse)
                .Then(UpdateGameData)
                .Then(UpdateBetWheelsData)
                .Then(AdjustToNewIsland)
                .Then(BeginGoToNextIslandSequence)
                .Then(FinishGoToNextIslandSequence)
                .Then(response => FinalizeWheelSwitch())
                .Then(CheckForNewMultiplier)
                .Done(DoneSuccess, DoneFail);
        }

        private string[] GetFriendIds()
        {
            // Stays null when the prelogin data sets DontSendFacebookIdsToServer, and the request
            // is then sent with null.
            string[] friendIdList = null;
        
            var prelogin = MideRel.JellyServiceLocator.PreloginManager;
            if (!prelogin.Data.DontSendFacebookIdsToServer)
            {
                friendIdList = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
            }
            return friendIdList;
        }
        
        private void DoneSuccess(bool displayNewMultiplier)
        {
            UnlockInput();
            // The popup is shown only after input is unlocked and only when CheckForNewMultiplier
            // resolved true.
            if (displayNewMultiplier)
            {
                ShowNewMultiplierPopup();
            }
            Release();
        }

        private void ShowNewMultiplierPopup()
        {
            NewWheelBetMultiplierPopupData data = new NewWheelBetMultiplierPopupData(_maxMultiplierAfter);
            PopupManager.ShowPopup<NewWheelBetMultiplierPopupData>(PopupNamesType.NewWheelBetMultiplier, data);
        }

        private void DoneFail(Exception e)
        {
            if (e != null)
            {
                Debugger.Log(e.Message, Debugger.LogLevelType.Error);
            }
            UnlockInput();
            Fail();
        }

        private void LockInput()
        {
            // InputMode.None blocks all input for the whole sequence, including the travel
            // animation.
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, nameof(CompleteIslandCommand), "MoveToNextIsland", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
            // Modal state is also cleared, on both the success and failure paths.
            InputManager.ClearModal();
        }

        private IPromise<FinishIslandResponse> ProcceedCompleteIslandResponse(FinishIslandResponse response)
        {
            // The checks run in order: connection failure, then invalid response with its error
            // code, then a missing new island. For example, a valid response with a null Island is
            // still rejected.
            if (response.IsConnectionFailure)
            {
                return Promise<FinishIslandResponse>.Rejected(new Exception("Can't Complete Island. Connection fail."));
            }
            
            if (!response.IsValid)
            {
                return Promise<FinishIslandResponse>.Rejected(new Exception("Can't Complete Island. Response is invalid. Error Code: "+response.ErrorCode));
            }
            
            if (response.Island == null)
            {
                return Promise<FinishIslandResponse>.Rejected(new Exception("Can't Complete Island. Response is invalid. New Island is empty"));
            }

            return Promise<FinishIslandResponse>.Resolved(response);
        }

        private IPromise<FinishIslandResponse> UpdateGameData(FinishIslandResponse response)
        {
            LoginResponseContainer.LoginResponse.RepairItemPriceModifier = response.RepairItemPriceModifier;

            // The previous island's economy is registered under the new level minus one, so
            // arriving at level 5 registers it for level 4.
            CompletedIslandsDataManager.RegisterAdditionalEconomy(response.PreviousCompletedIslandEconomy, (byte)(response.Island.Level - 1));

            IslandManager.Instance.UpdateShopPrices(response.NewIslandShopPrice);

            var userTrackingManager = JellyServiceLocator.UserTrackingManager;

            // Clamped at 0, so a new island of level 1 or 0 reports island 0 as the one completed.
            var prevCompletedIslandNumber = System.Math.Max(0, response.Island.Level - 1);
            var nextIslandNumber = response.Island.Level;

            userTrackingManager.ReportIslandFinish(prevCompletedIslandNumber);
            
            OpenGraph.PostCompleteIsland(prevCompletedIslandNumber, global::MideRel.JellyServiceLocator.PirateKingsFacebook.FirstName);

            AnalyticsManager.CurrentUserIsland = nextIslandNumber;
            AnalyticsManager.LogMoveToNewIsland(prevCompletedIslandNumber);
            
            AchievementManager.OnIslandComplete(prevCompletedIslandNumber);

            return Promise<FinishIslandResponse>.Resolved(response);
        }

        private IPromise<FinishIslandResponse> UpdateBetWheelsData(FinishIslandResponse response)
        {
            WheelBetsController.SetNewWheelPrices(response.BetWheelsData);
            // The bet is reset to the default before the new maximum is read, so the comparison
            // uses the new price table.
            WheelBetsController.ResetToDefaultBet();
            
            _maxMultiplierAfter = WheelBetsController.CurrentMaxBetMultiplier;

            return Promise<FinishIslandResponse>.Resolved(response);
        }

        private IPromise FinalizeWheelSwitch()
        {
            WheelBetsController.SyncWheelVisualAfterSwitch();
            return Promise.Resolved();
        }
        
        private IPromise<FinishIslandResponse> AdjustToNewIsland(FinishIslandResponse response)
        {
            var adjustToIslandPromise = new Promise<FinishIslandResponse>();
            // The wheel is given the promise and the response, and the chain continues only once
            // that promise settles.
            Wheel.AdjustToIsland(response.Island, WheelBetsController.CurrentWheelBetMultiplier, false, adjustToIslandPromise, response);
            return adjustToIslandPromise;
        }

        private IPromise<FinishIslandResponse> BeginGoToNextIslandSequence(FinishIslandResponse response)
        {
            var promise = new Promise<FinishIslandResponse>();
            CoroutineService.StartCoroutine(NextIslandSequence(response.Island, promise, response));
            return promise;
        }

        /// <summary>
        /// Plays the travel sequence: hides the menus, shows the map, and sails the ship while the
        /// next island loads. It then lowers and closes the map, opens the chest, shows the flag
        /// and island name, restarts the waves, and resolves endPromise.
        /// </summary>
        private IEnumerator NextIslandSequence(PlayerIsland nextIsland, Promise<FinishIslandResponse> endPromise,
            FinishIslandResponse response)
        {
            JellyServiceLocator.GameplayEventBus.ReportFinishIslandSequenceStarted();
            
            FinishIslandTreasure.Instance.IsPlaying = true;
            IslandManager.Instance.PlayerIsland.CollectAllStars(false);
            IslandNameView.Instance.Hide(true);
            
            HideSideMenu();
            HideTopRightMenu();
            HideNavigationButtons();
            IslandNameView.Instance.gameObject.SetActive(false);
            
            CoroutineService.StartCoroutine(JellyServiceLocator.IslandShop.SetIslandShopVisibility(false, false));
            IslandManager.Instance.Waves.Stop(true);
            IslandManager.Instance.Waves.SetParticles(GameManager.Instance.EmptyParticles);

            // The map popup is created from the signal's prefab and placed at the origin of the
            // signal's container.
            var map =
                (NextIslandMapPopup)
                global::MideRel.Utils.JBMonoHelper.HelperGameObject.InstantiatePrefab(SourceSignal.NextIslandPopupPrefab);

            map.transform.parent = SourceSignal.NextIslandPopupContainer;
            map.transform.localPosition = Vector3.zero;

            // Waits for the map's show animation and then its folding time before the ship sets
            // off.
            yield return CoroutineService.StartCoroutine(
                map.Show());

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.OpenMap);

            yield return new WaitForSeconds(map.NextIslandMap.FoldingTime);
            
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShipSail);

            IslandManager.Instance.PlayerIsland.MoveIsland(true);

            // The island update is not awaited; the loop below polls its progress instead.
            CoroutineService.StartCoroutine(
                IslandManager.Instance.UpdatePlayerIsland(nextIsland));

            IslandManager.Instance.PlayerIsland.InitializeFlag(false);

            FinishIslandTreasure.Instance.ShowChest();

            // The ship is treated as arriving 0.3 s before its clip ends, which matches the 0.3 s
            // wait after ReturnIsland. For example, a 1 s delay and a 4 s clip give now + 4.7 s.
            var shipFinishTime = Time.time + map.NextIslandMap.ShipAnimationDelay + map.NextIslandMap.Ship.clip.length - .3f;

            var progress = IslandManager.Instance.PlayerIsland.GetIslandLoadProgress();

            // Polled every frame until the load reaches 1, updating the map's loading text; there
            // is no timeout.
            while (progress < 1)
            {
                progress = IslandManager.Instance.PlayerIsland.GetIslandLoadProgress();
                map.NextIslandMap.SetLoadingText(progress);
                yield return new WaitForEndOfFrame();
            }


            // If loading took longer than the ship animation, this loop exits at once.
            while (Time.time < shipFinishTime)
            {
                yield return new WaitForEndOfFrame();
            }
            
            IslandManager.Instance.PlayerIsland.ReturnIsland(instant: false);

            yield return new WaitForSeconds(.3f);
            map.Lower();

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.MapDrop1);
            yield return new WaitForSeconds(1);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ArriveToIsland);

            yield return new WaitForSeconds(2);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.MapDrop2);

            map.Close();

            FinishIslandTreasure.Instance.OpenChest();

            yield return new WaitForSeconds(1f);

            IslandManager.Instance.PlayerIsland.ShowFlag();
            
            yield return new WaitForSeconds(1);
            
            IslandNameView.Instance.ClearHideLock();
            CoroutineService.StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));

            IslandManager.Instance.Waves.Play(true);

            // Input is released here, before the treasure sequence and wheel sync run; UnlockInput
            // later unlocks the same lock object again.
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            JellyServiceLocator.InputManager.ClearModal();
            
            JellyServiceLocator.GameplayEventBus.ReportFinishIslandSequenceEnd();

            endPromise.Resolve(response);
        }
        
        private IPromise<FinishIslandResponse> FinishGoToNextIslandSequence(FinishIslandResponse response)
        {
            var promise = new Promise<FinishIslandResponse>();
            // FinishIslandTreasure resolves this promise with the response when its sequence ends.
            FinishIslandTreasure.Instance.FinishTreasureSequence(promise, response);
            return promise;
        }

        private IPromise<bool> CheckForNewMultiplier()
        {
            // Only a strict increase counts: a maximum going from 5 to 10 returns true, and an
            // equal maximum returns false.
            bool isMultiplierUpdated = _maxMultiplierAfter > _maxMultiplierBefore;
            return Promise<bool>.Resolved(isMultiplierUpdated);
        }

        private void HideSideMenu(bool animate = true)
        {
            // Does nothing when the tab is hidden; otherwise the open-button colliders are
            // disabled before the tab is hidden.
            if (SideMenuController.IsTabVisible)
            {
                JellyServiceLocator.MainMenuInterface.EnableOpenButtonColliders(false);
                SideMenuController.HideSideMenuTab(animate, SideMenuType.All);
            }
        }
        
        public void HideTopRightMenu(bool animate = true)
        {
            // The hide event is reported only when the menu was visible and actually slid out.
            if (SourceSignal.TopRightMenuSlider.IsVisible)
            {
                SourceSignal.TopRightMenuSlider.SlideOut(animate);
                JellyServiceLocator.GameplayEventBus.ReportHideTopRightMenu();
            }
        }

        public void HideNavigationButtons()
        {
            // Either button may be null and is then skipped; IsMapNavButtonHidden is set only when
            // the map button exists.
            if (SourceSignal.SlotNavButton != null)
            {
                SourceSignal.SlotNavButton.Hide();
            }
            
            if (SourceSignal.MapNavButton != null)
            {
                SourceSignal.MapNavButton.Hide();
                GUIManager.Instance.IsMapNavButtonHidden = true;
            }
        }
    }    
}
