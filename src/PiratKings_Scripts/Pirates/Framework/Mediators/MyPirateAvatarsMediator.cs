/*
 * Runs the pirate avatar reward sequence when the incentive reward signal fires. It locks input to
 * UGUI only, shows a loading icon and a half-black background, and switches the main menu to the
 * edit profile page after one slide delay. It then starts the view's reveal sequence with data
 * built from the signal's server response. The loading icon hides once the avatar assets are
 * retrieved, and input unlocks once the reveal animation finishes. Lock and unlock are tied
 * together through the stored lock handle.
 */
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using System.Collections;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    public class MyPirateAvatarsMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get;  set;}

        [Inject]
        public IncentivePirateAvatarRewardSequenceSignal IncentiveRewardSequenceStartSignal { get; set; }

        [Inject]
        public MyPirateAvatarsView View { get; set; }

        /// <summary>
        /// LockInput sets this handle and UnlockInput passes it back, so it holds only the most
        /// recent lock.
        /// </summary>
        private InputLockObject _inputLock;
        public MyPirateAvatarsMediator() { }

        public override void OnRegister()
        {
            IncentiveRewardSequenceStartSignal.AddListener(OnIncentiveRewardStartReceived);
            // Each handler is unsubscribed before it is subscribed, so registering again never
            // attaches it twice.
            View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
            View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished += OnAvatarRevealAnimationFinished;
            View.AvatarReceiveSequenceManager.AvatarAssetsRetrieved -= OnPirateAvatarAssetsRetrieved;
            View.AvatarReceiveSequenceManager.AvatarAssetsRetrieved += OnPirateAvatarAssetsRetrieved;
        }

        public override void OnRemove()
        {
            IncentiveRewardSequenceStartSignal.RemoveListener(OnIncentiveRewardStartReceived);
            View.AvatarReceiveSequenceManager.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
        }
        /// <summary>
        /// Runs when the sequence manager reports the avatar assets are retrieved, and ends the
        /// loading state shown at the sequence start.
        /// </summary>
        private void OnPirateAvatarAssetsRetrieved()
        {
            JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();
        }
        /// <summary>
        /// The success flag is not read, so input unlocks whether or not the reveal succeeded.
        /// </summary>
        private void OnAvatarRevealAnimationFinished(bool success)
        {
            UnlockInput();
        }

        private void OnIncentiveRewardStartReceived()
        {
            // Input is locked before the menu switch, the background change and the reveal are
            // started.
            LockInput();

            CoroutineService.StartCoroutine(OpenEditProfileMenuPage());
            JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Show();
            CoroutineService.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.HalfBlack, false));


            // The sequence data comes from the server response carried on the signal itself.
            PirateAvatarReceiveSequenceData pirateAvatarDataSequence = PirateAvatarReceiveSequenceData.FromVideoBonusClaimResponse(IncentiveRewardSequenceStartSignal.SourceServerResponse);
            View.AvatarReceiveSequenceManager.StartPirateAvatarReceivedSequence(pirateAvatarDataSequence);
        }

        private IEnumerator OpenEditProfileMenuPage()
        {
            // Waits one drag-slide duration from the main menu interface before switching to the
            // edit profile page.
            yield return new WaitForSeconds(global::MideRel.JellyServiceLocator.MainMenuInterface.DragSlideTime);
            global::MideRel.JellyServiceLocator.MainMenuInterface.SwitchToEditProfile();
        }

        private void LockInput()
        {
            // Only UGUI input stays active until the matching UnlockInput call.
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Reward pirate avatar sequence", "Lock input during Reward pirate avatar sequence", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }
    }
}
