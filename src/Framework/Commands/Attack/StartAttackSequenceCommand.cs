/*
 * Starts an attack after a wheel spin by turning the spin response into a prepared attack island,
 * then running a promise chain. The chain shows the cannon, loads the cannon, transitions to the
 * attack view, and finally waits for the target island to finish loading. Input is fully locked
 * during preparation. On success it ends locked to GUI-only input so the user can choose a target;
 * on failure it is unlocked and the command fails. The constructor writes ForcedAfterDisconnection
 * into the shared AttackManager singleton when the command is built, before Execute runs.
 */
#pragma warning disable 649
using Firebase.Analytics;
using MideRel;
using System;
using PirateKings.Framework.Services;
using RSG;
using UnityEngine;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Game.Events;
using PirateKings.Framework.Commands;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Attack
{
    public class StartAttackSequenceCommand : Command
    {
        private readonly SpinWheelResponse _spinWheelResponseResult;

        public StartAttackSequenceCommand(SpinWheelResponse result, bool forcedAfterDisconnection)
        {
            _spinWheelResponseResult = result;
            AttackManager.Instance.ForcedAfterDisconnection = forcedAfterDisconnection;
        }


        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public OtherPlayerIslandManager OtherPlayerIslandManager { get; set; }

        [Inject]
        public IPirateKingsGameplayEventBus PirateKingsGameplayEventBus { get; set; }

        [Inject]
        public IPirateAvatarsInventory PirateAvatarsInventory { get; set; }
        
        [Inject]
        public IWheelBetsController WheelBetsController { get; set; }
        
        public override void Execute()
        {
            // Retain keeps the command alive across the asynchronous chain; DoneSuccess ends it
            // with Release and DoneFail with Fail.
            Retain();
            
            // Each step waits for the previous promise, so a rejection from PrepareForAttack skips
            // the cannon, transition and island steps and goes straight to DoneFail.
            PrepareForAttack()
                .Then(() => CannonAnimations.Instance.ShowCannon())
                .Then(() => CannonAnimations.Instance.PlayCannonLoad())
                .Then(() => TransitionManager.Instance.TransitionPromised(TransitionManager.TransitionState.Attack))
                .Then(OnReachedEnemyIsland)
                .Done(DoneSuccess, DoneFail);
        }
        

        private void DoneSuccess()
        {
            // The full lock from PrepareForAttack is lifted and replaced by a GUI-only lock, which
            // leaves the attack menu usable while the world stays locked.
            UnlockInput();
            LockGuiInput();
            Release();
        }

        private void DoneFail(Exception e)
        {
            // A null exception still unlocks input and fails the command; only the log entry is
            // skipped.
            if (e != null)
            {
                Debugger.Log(e.Message, Debugger.LogLevelType.Error);
            }
            UnlockInput();
            Fail();
        }
        
        private void LockAllInput()
        {
            AttackManager.Instance.LockInput(InputMode.None, "Begin Attack Sequence");
        }
        
        private void LockGuiInput()
        {
            AttackManager.Instance.LockInput(InputMode.GuiOnly, "User chooses target");
        }
        
        private void UnlockInput()
        {
            AttackManager.Instance.UnlockInput();
        }
        
        private IPromise PrepareForAttack()
        {

            IslandManager.Instance.AttackIsland.gameObject.SetActive(true);
            // Both target fields are required; if either is missing a server error popup is shown
            // and the returned rejection sends the chain to DoneFail.
            if (_spinWheelResponseResult.RandomAttackIsland == null ||
                _spinWheelResponseResult.RandomAttackTarget == null)
            {
                UnityEngine.Debug.LogError("Island is null");
                GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError);
                return Promise.Rejected(new Exception("Island is null"));
            }

            IslandManager.Instance.AttackIsland.Type = Island.IslandType.AttackIsland;

            // Clearing both flags makes the wait loop in FinishAttackBeginSequence wait for this
            // attack's island view rather than a previous one.
            OtherPlayerIslandManager.DidReachIslandView = OtherPlayerIslandManager.ViewIslandLoaded = false;
            CoroutineService.StartCoroutine(OtherPlayerIslandManager.ChangeIslandState(false));

            IslandManager.Instance.AttackIsland.Shield.HideShield();

            LockAllInput();

            OtherPlayerIslandManager.CurrentPlayer = _spinWheelResponseResult.RandomAttackTarget;
            OtherPlayerIslandManager.RandomIsland = _spinWheelResponseResult.RandomAttackIsland;

            // A CompareTo result of 0 marks the target's island as the same island the player is
            // on.
            AttackManager.Instance.IsTargetHasTheSameIsland =
                (_spinWheelResponseResult.RandomAttackIsland.CompareTo(
                    IslandManager.Instance.PlayerIsland.IslandObject) == 0);

            // The item load runs in the background and is not awaited here; its progress is polled
            // later in FinishAttackBeginSequence.
            CoroutineService.StartCoroutine(
                IslandManager.Instance.AttackIsland.SetItems(_spinWheelResponseResult.RandomAttackIsland,
                    OtherPlayerIslandManager.OnLoadedIslandItems));

            PirateKingsGameplayEventBus.ReportAttackSequenceStarted(_spinWheelResponseResult.RandomAttackTarget.PirateAvatar);

            var targetPlayerPirateAvatar = PirateAvatarsInventory[_spinWheelResponseResult.RandomAttackTarget.PirateAvatar];
            // The flag texture arrives through a callback that the promise chain does not wait
            // for, so the flag may appear after the attack view; resultType is ignored.
            targetPlayerPirateAvatar.GetIconsVisualDataAsync((resultType, visualData) =>
            {
                IslandManager.Instance.AttackIsland.SetFlag(
                    visualData.PirateFlagTexture
                );
            });
            
            AttackManager.Instance.SetNewTarget(_spinWheelResponseResult.RandomAttackTarget); 
            Resources.UnloadUnusedAssets();
            AttackMenu.Instance.UpdateRevengeList(
                _spinWheelResponseResult.RandomAttackTarget,
                _spinWheelResponseResult.RevengeList
            );
            CoroutineService.StartCoroutine(AttackMenu.Instance.Show());
            
            Wheel.Instance.SetButtonVisibility(false);
            
            CannonAnimations.Instance.SetCannonMultiplierIndicator(WheelBetsController.CurrentBetMultiplier);
            
            // Preparation itself is synchronous, so the promise is resolved immediately and the
            // cannon steps start right away.
            return Promise.Resolved();
        }
        
        private IPromise OnReachedEnemyIsland()
        {
            // This promise is resolved by FinishAttackBeginSequence once the island view is
            // loaded, which holds DoneSuccess back until then.
            var promise = new Promise();
            CoroutineService.StartCoroutine(FinishAttackBeginSequence(promise));
            return promise;
        }

        private System.Collections.IEnumerator FinishAttackBeginSequence(Promise onCompletedPromise)
        {
            OtherPlayerIslandManager.DidReachIslandView = true;
            LoadingIcon.Instance.Show(
                CameraManager.WorldPointToGUIPoint(CannonAnimations.Instance.transform.position + Vector3.up * 4)
            );
            
            // Polled once per frame, with the island load progress shown as a percentage; there is
            // no timeout, so the chain waits for as long as ViewIslandLoaded stays false.
            while (!OtherPlayerIslandManager.ViewIslandLoaded)
            {
                LoadingIcon.Instance.ShowPercent(IslandManager.Instance.AttackIsland.GetIslandLoadProgress());
                yield return new WaitForEndOfFrame();
            }

            LoadingIcon.Instance.Hide();

            // The attack buttons animate in without being awaited, and the promise resolves in the
            // same frame.
            CoroutineService.StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));
            onCompletedPromise.Resolve();
        }
    }
}
