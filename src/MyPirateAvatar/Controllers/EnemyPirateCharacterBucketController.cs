/*
 * Owns the one enemy avatar instance inside the bucket. It spawns the instance from a prefab at a
 * marker transform, parents it to the bucket and destroys it on request. When a cannonball is
 * shot, it plays the instance's attack trigger, but only while attack reactions are allowed.
 * EnemyPirateCharacterBucketAppearanceController calls its public methods, and a new instance
 * always replaces the previous one.
 */
using System;
using MideRel;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers {

    [RequireComponent(typeof(Animator))]
    public class EnemyPirateCharacterBucketController : MonoBehaviour {

        private readonly string PIRATE_AVATAR_ATTACK_TRIGGER = "attack";

        [SerializeField]
        private Transform _avatarCharacterAppearanceTransform;

        private GameObject _currentlyDisplayedAvatarInstance;
        private Animator _animator;
        private string _currentlyDisplayedAvatarId;
        private Animator _enemyCharacterAnimationController;
        /// <summary>
        /// Set through SetCanPlayAttackedAnimation while the bucket is near the island, and false
        /// until first set.
        /// </summary>
        private bool _canPlayAttackedAnimation;

        private void Start() {
            JellyServiceLocator.AnimationsEventBus.CannonballShot -= OnCannonballShot;
            JellyServiceLocator.AnimationsEventBus.CannonballShot += OnCannonballShot;
        }

        private void OnDestroy() {
            JellyServiceLocator.AnimationsEventBus.CannonballShot -= OnCannonballShot;
        }

        public Animator GetAnimator() {
            // Cached on first use so another component's Awake can call this early;
            // RequireComponent guarantees that an Animator is present.
            if (null == _animator) {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }

        public void SetEnemyPirateAvatarCharacter(string avatarId, UnityEngine.Object enemyCharacterPrefab) {

            // If the same id is requested while an instance is alive, nothing happens. Unity's !=
            // treats a destroyed object as null, so an instance destroyed elsewhere is spawned
            // again.
            if (!string.IsNullOrEmpty(_currentlyDisplayedAvatarId) && _currentlyDisplayedAvatarId.Equals(avatarId)
                && _currentlyDisplayedAvatarInstance != null) {

                return;
            }

            _currentlyDisplayedAvatarId = avatarId;

            // The previous instance is removed before spawning, so no more than one exists at a
            // time.
            DestroyCurrentlyDisplayedAvatar();

            InstantiatePirateAvatar(enemyCharacterPrefab);
        }

        public void DestroyCurrentlyDisplayedAvatar() {

            if (null != _currentlyDisplayedAvatarInstance) {
                Destroy(_currentlyDisplayedAvatarInstance);
                _currentlyDisplayedAvatarInstance = null;
            }

            _enemyCharacterAnimationController = null;
            _currentlyDisplayedAvatarId = string.Empty;
        }

        private void InstantiatePirateAvatar(UnityEngine.Object enemyCharacterPrefab) {
            // The cast assumes the prefab is a GameObject. The instance is spawned at the marker's
            // world position and rotation. SetParent keeps that world pose by default, and the
            // marker's local scale is then copied onto the instance.
            _currentlyDisplayedAvatarInstance = (GameObject)Instantiate(enemyCharacterPrefab, _avatarCharacterAppearanceTransform.position, _avatarCharacterAppearanceTransform.rotation);
            _currentlyDisplayedAvatarInstance.gameObject.transform.SetParent(gameObject.transform);
            _currentlyDisplayedAvatarInstance.transform.localScale = _avatarCharacterAppearanceTransform.transform.localScale;
            _enemyCharacterAnimationController = _currentlyDisplayedAvatarInstance.GetComponent<Animator>();
        }

        #region EVENT HANDLING
        private void OnCannonballShot() {
            PlayeAttackAnimation();
        }
        #endregion

        public void SetCanPlayAttackedAnimation(bool canPlay) {
            _canPlayAttackedAnimation = canPlay;
        }

        private void PlayeAttackAnimation() {
            // Skipped when no instance exists, when the instance has no Animator, or when the
            // bucket is not near the island.
            if (_enemyCharacterAnimationController == null || !_canPlayAttackedAnimation) {
                return;
            }

            _enemyCharacterAnimationController.SetTrigger(PIRATE_AVATAR_ATTACK_TRIGGER);
        }
    }
}
