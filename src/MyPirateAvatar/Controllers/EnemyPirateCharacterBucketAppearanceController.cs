/*
 * Drives the enemy avatar shown in the enemy bucket, keeping its state in two animator bools.
 * Gameplay events record which avatar id is the current target. Camera transition events set
 * whether the camera is on the enemy island. Bucket animation events then act on that target:
 * off-screen starts loading it, going away destroys and hides it, and nearing or leaving the
 * island turns attack reactions on or off. The prefab loads asynchronously and is shown only if
 * the target has not changed in the meantime; any failure destroys the avatar and fires the
 * invisibility trigger.
 */
using System;
using MideRel;
using UnityEngine;
using UnityEngine.UI;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;

namespace PirateKings.Game.MyPirateAvatar.Controllers {

    public class EnemyPirateCharacterBucketAppearanceController : MonoBehaviour {

        /// <summary>
        /// These names must match parameters in the bucket's Animator controller, since Unity looks
        /// animator parameters up by name.
        /// </summary>
        private readonly string BECOME_INVISIBLE_TRIGGER = "BecomeInvisible";
        private readonly string CAMERA_LOOKS_ON_ENEMY_ISLAND_BOOL_KEY = "CameraLooksOnEnemyIsland";
        private readonly string IS_ENEMY_AVATAR_READY_BOOL_KEY = "IsEnemyAvatarReady";

        [SerializeField]
        private GameObject _enemyBucketGameObject;

        private EnemyPirateCharacterBucketController _characterInBucketController;
        private Animator _bucketAnimator;
        /// <summary>
        /// The enemy avatar most recently requested by gameplay events; a finished prefab load is
        /// compared against it to drop stale results.
        /// </summary>
        private string _lastTargetAvatarId;

        private void Awake() {
            // The bucket object must carry an EnemyPirateCharacterBucketController. Its
            // GetAnimator fetches the Animator lazily, so this works even if that component has
            // not run Awake yet.
            _characterInBucketController = _enemyBucketGameObject.GetComponent<EnemyPirateCharacterBucketController>();
            _bucketAnimator = _characterInBucketController.GetAnimator();
        }

        private void Start() {
            SubscribeOnAttackSequenceStart();
            SubscribeOnViewIslandSequenceStartEvent();
            SubscribeOnSetNewEnemyRequestedEvent();
            SubscribeOnCameraTransitionEndEvent();
            SubscribeOnEnemyBucketAnimationEvents();
            // Firing the invisibility trigger at the end of Start makes the bucket begin hidden.
            BecameInvisible();
        }

        private void OnDestroy() {
            UnsubscribeFromAttackSequenceStartEvent();
            UnsubscribeFromViewIslandSequenceStartEvent();
            UnsubscribeFromSetNewEnemyRequested();
            UnsubscribeFromBucketAnimationEvents();
            UnsubscribeFromCameraTransitionEndEvent();
            // The camera transition start handler is only attached in OnCameraTransitionEnd, so it
            // is removed here in case it is still attached.
            UnsubscribeFromCameraTranstionStartEvent();
        }

        /// <summary>
        /// Stored in the animator rather than in a field, so the animator's transitions and this
        /// code read the same value.
        /// </summary>
        public bool IsEnemyAvatarReady {
            get {
                return _bucketAnimator.GetBool(IS_ENEMY_AVATAR_READY_BOOL_KEY);
            }
            private set {
                _bucketAnimator.SetBool(IS_ENEMY_AVATAR_READY_BOOL_KEY, value);
            }
        }

        public bool CameraLooksOnEnemyIsland {
            get {
                return _bucketAnimator.GetBool(CAMERA_LOOKS_ON_ENEMY_ISLAND_BOOL_KEY);
            }
            private set {
                _bucketAnimator.SetBool(CAMERA_LOOKS_ON_ENEMY_ISLAND_BOOL_KEY, value);
            }
        }

        #region EVENT HANDLING
        private void SubscribeOnEnemyBucketAnimationEvents() {
            // Removing before adding keeps a handler from being attached twice if this runs again;
            // removing a handler that is not attached has no effect.
            JellyServiceLocator.AnimationsEventBus.EnemyBucketOutOfScreen -= OnEnemyBucketOutOfScreen;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketOutOfScreen += OnEnemyBucketOutOfScreen;

            JellyServiceLocator.AnimationsEventBus.EnemyBucketWentAway -= OnEnemyBucketWentAway;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketWentAway += OnEnemyBucketWentAway;

            JellyServiceLocator.AnimationsEventBus.EnemyBucketCameNearTheIsland -= OnEnemyBucketCameNearTheIsland;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketCameNearTheIsland += OnEnemyBucketCameNearTheIsland;

            JellyServiceLocator.AnimationsEventBus.EnemyBucketGoOutFromTheIsland -= OnEnemyBucketGoOutFromTheIsland;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketGoOutFromTheIsland += OnEnemyBucketGoOutFromTheIsland;
        }

        private void UnsubscribeFromBucketAnimationEvents() {
            JellyServiceLocator.AnimationsEventBus.EnemyBucketOutOfScreen -= OnEnemyBucketOutOfScreen;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketWentAway -= OnEnemyBucketWentAway;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketCameNearTheIsland -= OnEnemyBucketCameNearTheIsland;
            JellyServiceLocator.AnimationsEventBus.EnemyBucketGoOutFromTheIsland -= OnEnemyBucketGoOutFromTheIsland;
        }

        private void SubscribeOnCameraTransitionEndEvent() {
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;
        }

        private void UnsubscribeFromCameraTransitionEndEvent() {
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        }

        private void SubscribeOnCameraTransitionStartEvent() {
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;
        }

        private void UnsubscribeFromCameraTranstionStartEvent() {
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
        }

        private void SubscribeOnAttackSequenceStart() {
            JellyServiceLocator.GameplayEventBus.AttackSequenceStarted -= OnAttackSequenceStarted;
            JellyServiceLocator.GameplayEventBus.AttackSequenceStarted += OnAttackSequenceStarted;
        }

        private void UnsubscribeFromAttackSequenceStartEvent() {
            JellyServiceLocator.GameplayEventBus.AttackSequenceStarted -= OnAttackSequenceStarted;
        }

        private void SubscribeOnViewIslandSequenceStartEvent() {
            JellyServiceLocator.GameplayEventBus.ViewIslandSequenceStarted -= OnViewIslandSequenceStarted;
            JellyServiceLocator.GameplayEventBus.ViewIslandSequenceStarted += OnViewIslandSequenceStarted;
        }

        private void UnsubscribeFromViewIslandSequenceStartEvent() {
            JellyServiceLocator.GameplayEventBus.ViewIslandSequenceStarted -= OnViewIslandSequenceStarted;
        }

        private void SubscribeOnSetNewEnemyRequestedEvent() {
            JellyServiceLocator.GameplayEventBus.SetNewEnemyRequested -= OnSetNewEnemyRequested;
            JellyServiceLocator.GameplayEventBus.SetNewEnemyRequested += OnSetNewEnemyRequested;
        }

        private void UnsubscribeFromSetNewEnemyRequested() {
            JellyServiceLocator.GameplayEventBus.SetNewEnemyRequested -= OnSetNewEnemyRequested;
        }
        #endregion

        private void OnCameraTransitionStart(TransitionManager.TransitionState startState,
            TransitionManager.TransitionState endState) {

            // A transition leaving Attack or ViewIsland sets the bool to false, and the handler
            // then detaches itself. A transition starting from any other state sets it to true and
            // keeps the handler attached.
            bool lookOnIslandState = (startState == TransitionManager.TransitionState.Attack)
                || (startState == TransitionManager.TransitionState.ViewIsland);
            CameraLooksOnEnemyIsland = !lookOnIslandState;

            if (!CameraLooksOnEnemyIsland) {
                UnsubscribeFromCameraTranstionStartEvent();
            }
        }

        private void OnCameraTransitionEnd(TransitionManager.TransitionState endState) {
            bool lookOnIslandState = (endState == TransitionManager.TransitionState.Attack)
                         || (endState == TransitionManager.TransitionState.ViewIsland);

            // Arriving at Attack or ViewIsland sets the bool to true. It then listens for the next
            // transition start, so the bool can be cleared when the camera leaves.
            CameraLooksOnEnemyIsland = lookOnIslandState;

            if (CameraLooksOnEnemyIsland) {
                SubscribeOnCameraTransitionStartEvent();
                // Readiness is cleared on each arrival, so only a later successful load in
                // UpdateEnemyAvatar sets it again.
                IsEnemyAvatarReady = false;
            }
        }

        private void OnEnemyBucketWentAway() {
            _characterInBucketController.DestroyCurrentlyDisplayedAvatar();
            IsEnemyAvatarReady = false;
            BecameInvisible();
        }

        private void OnEnemyBucketOutOfScreen() {
            // The load starts from the off-screen animation event and uses whichever id the
            // gameplay events recorded last.
            UpdateEnemyAvatar(_lastTargetAvatarId);
        }

        private void OnEnemyBucketCameNearTheIsland() {
            _characterInBucketController.SetCanPlayAttackedAnimation(true);
        }

        private void OnEnemyBucketGoOutFromTheIsland() {
            _characterInBucketController.SetCanPlayAttackedAnimation(false);
        }

        private void UpdateEnemyAvatar(string avatarIdToBeenSet) {

            // An id the inventory does not know is replaced by the default id. _lastTargetAvatarId
            // is set to the default as well, so the comparison in the callback still matches. For
            // example, a missing target "x" makes both values the default id, and the default
            // avatar is shown.
            if (!JellyServiceLocator.PirateAvatarsInventory.IsAvatarExists(avatarIdToBeenSet)) {
                _lastTargetAvatarId = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
                avatarIdToBeenSet = JellyServiceLocator.PirateAvatarsInventory.DefaultPirateAvatarId;
            }

            PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[avatarIdToBeenSet];
            // Neither the requested avatar nor the default is available, so the bucket is cleared
            // and hidden.
            if (null == avatar) {
                HideAndDestroyInvalidAvatar();
                return;
            }

            avatar.GetCharacterPrefabRef((callResult, enemyCharacterPrefabRef) => {
                if (callResult != PirateAvatarsInventoryCallResultType.Ok) {
                    HideAndDestroyInvalidAvatar();
                    return;
                }

                // If another event changed _lastTargetAvatarId while the prefab was loading, the
                // ids differ. The loaded prefab is then dropped and the bucket hidden instead of
                // showing an enemy that is no longer the target.
                if (!string.IsNullOrEmpty(avatarIdToBeenSet) && avatarIdToBeenSet.Equals(_lastTargetAvatarId)) {
                    _characterInBucketController.SetEnemyPirateAvatarCharacter(avatarIdToBeenSet, enemyCharacterPrefabRef);
                    // Readiness is set only after the character has been placed in the bucket.
                    IsEnemyAvatarReady = true;
                } else {
                    HideAndDestroyInvalidAvatar();
                }

            });

        }

        /// <summary>
        /// The shared failure path: it takes the same three steps as OnEnemyBucketWentAway.
        /// </summary>
        private void HideAndDestroyInvalidAvatar() {
            _characterInBucketController.DestroyCurrentlyDisplayedAvatar();
            IsEnemyAvatarReady = false;
            BecameInvisible();
        }

        private void BecameInvisible() {
            _bucketAnimator.SetTrigger(BECOME_INVISIBLE_TRIGGER);
        }

        private void OnAttackSequenceStarted(string attackedAvatarId) {
            _lastTargetAvatarId = attackedAvatarId;
        }

        private void OnViewIslandSequenceStarted(string viewedAvatarId) {
            _lastTargetAvatarId = viewedAvatarId;
        }

        /// <summary>
        /// A new enemy clears readiness at once; the displayed avatar itself is replaced on the
        /// next off-screen event.
        /// </summary>
        private void OnSetNewEnemyRequested(string enemyAvatarId) {
            _lastTargetAvatarId = enemyAvatarId;
            IsEnemyAvatarReady = false;
        }
    }
}
