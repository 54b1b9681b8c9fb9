/*
 * Runs the sequence shown when a pirate avatar is received. It starts the FX sequence, loads the
 * avatar's icons and stand-pose sprite asynchronously, and, when the sequence data names a
 * duplicate avatar, loads that avatar's assets too before the chest is readied to open. After the
 * first icons load, input is locked to UGUI and a handler waits for the animation bus's
 * reveal-finished signal, which unlocks input and reports true. A failed icon load cancels the FX
 * sequence, shows a connection-failure popup and reports false through the same finished event.
 */
using System;
using PirateKings.Framework.DataTypes;
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using UnityEngine;
using PirateKings.GUI.Darkbackground;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using MideRel.Extensions;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarReceivedSequenceManager : MonoBehaviour
    {
        public event Action NonDuplicateAvatarSequenceStarted;
        public event Action<bool> AvatarRevealAnimationFinished;
        public event Action AvatarAssetsRetrieved;

        /// <summary>
        /// Lock handle taken once the received avatar's icons load; it is released by the
        /// reveal-finished handler or when the duplicate's icons fail to load.
        /// </summary>
        private InputLockObject _lockBackButtonInput;

        public void StartPirateAvatarReceivedSequence(PirateAvatarReceiveSequenceData avatarReceiveSequence)
        {
            JellySingletonHolder<FXManager, FXManager>.Instance.StartAvatarBoughtSequence(avatarReceiveSequence);
            
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarReceiveSequence.PirateAvatar];
            // The input lock and bus subscription are set up only inside the Ok branch, so the
            // failure branch below has nothing to undo before calling HandleErroneousAvatarLoad.
            avatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    _lockBackButtonInput = JellyServiceLocator.InputManager.LockInput(
                        new InputLockRequest(InputMode.UGuiOnly, name, 
                            "lock only back button after chest purchase response received"));

                    JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished 
                        += OnAvatarRevealAnimationFinished;
                    avatar.GetStandPoseSprite((result, standPose) =>
                    {
                        // A null or empty DuplicateAvatarId marks a non-duplicate avatar, so
                        // listeners get both events at once and the chest is readied with this
                        // avatar's pose and flag.
                        if (avatarReceiveSequence.DuplicateAvatarId.IsNullOrEmpty())
                        {
                            NonDuplicateAvatarSequenceStarted.SafeInvoke();
                            AvatarAssetsRetrieved.SafeInvoke();
                            
                            JellySingletonHolder<FXManager, FXManager>.Instance
                                .StartAvatarBoughtSequenceSetReadyToOpenChest(standPose, icons.PirateFlagTexture);
                        }
                        else
                        {
                            GetDuplicateAvatarAssets(avatarReceiveSequence, standPose, icons);
                        }
                    });
                }
                else
                {
                    HandleErroneousAvatarLoad();
                }
            });
        }

        /// <summary>
        /// Loads the duplicate's icons and pose and saves them for the claim. It then readies the
        /// chest with the received avatar's own pose and flag, which the outer callback passes in.
        /// </summary>
        private void GetDuplicateAvatarAssets(PirateAvatarReceiveSequenceData receiveData, Sprite standPose,
            PirateAvatarIconsVisualData icons)
        {
            var duplicateAvatar = JellyServiceLocator.PirateAvatarsInventory[receiveData.DuplicateAvatarId];

            duplicateAvatar.GetIconsVisualDataAsync((duplicateCallResult, duplicateIcons) =>
            {
                if (duplicateCallResult == PirateAvatarsInventoryCallResultType.Ok)
                {
                    duplicateAvatar.GetStandPoseSprite((duplicateResult, duplicateStandPose) =>
                    {
                        AvatarAssetsRetrieved.SafeInvoke();

                        JellySingletonHolder<FXManager, FXManager>.Instance
                            .SaveAvatarTextureForClaim(duplicateStandPose, duplicateIcons.PirateFlagTexture);

                        JellySingletonHolder<FXManager, FXManager>.Instance
                            .StartAvatarBoughtSequenceSetReadyToOpenChest(standPose, icons.PirateFlagTexture);
                    });
                }
                else
                {
                    // The lock and subscription were set up before this load began, so they are
                    // undone here; otherwise input would stay restricted and the handler would
                    // stay attached to the bus.
                    JellyServiceLocator.InputManager.UnlockInput(_lockBackButtonInput);
                    JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished 
                        -= OnAvatarRevealAnimationFinished;
                    HandleErroneousAvatarLoad();
                }
            });
        }

        /// <summary>
        /// Failure path shared by both loads. It clears the dark background through a coroutine on
        /// this MonoBehaviour, cancels the FX sequence, shows the connection-failure popup and
        /// raises AvatarRevealAnimationFinished with false.
        /// </summary>
        private void HandleErroneousAvatarLoad()
        {
            StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance
                .SetBackground(UguiDarkBackgrounds.BackgroundType.None));

            JellySingletonHolder<FXManager, FXManager>.Instance.CancelAvatarBoughtSequence();

            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                SimpleTextPopup.MessageTextType.ConnectionFailure, false);

            AvatarRevealAnimationFinished.SafeInvoke(false);
        }

        /// <summary>
        /// Unsubscribes itself so a later reveal on the shared bus does not run it again, then
        /// reports success with true.
        /// </summary>
        private void OnAvatarRevealAnimationFinished()
        {
            JellyServiceLocator.InputManager.UnlockInput(_lockBackButtonInput);

            JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished 
                -= OnAvatarRevealAnimationFinished;

            AvatarRevealAnimationFinished.SafeInvoke(true);
        }
    }
}
