/*
 * Runs one cannon attack on a chosen item of the island currently targeted by AttackManager, as a
 * command that stays retained while its promise chain runs. Execute starts the server request and
 * the cannon rotation at the same time; once both resolve, the shot sequence plays, the cannon
 * turns back and the result popup is shown. The server reply is stored in _attackResponse and read
 * by the sequence, the achievement step, the popup and its close handler, which clears it and
 * returns to the wheel. A rejection anywhere in the chain reaches DoneFail, which logs the message
 * and fails the command.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using PirateKings.Input;
using PirateKings.Managers.Friends;
using RSG;
using strange.extensions.command.impl;
using UnityEngine;
using Web_Service.ServerObjects.DataObjects;
using OpenGraph = Assets.Scripts.Managers.OpenGraph;
using Promise = RSG.Promise;

namespace PirateKings.Assets.Scripts.Framework.Commands.Attack
{
    public class AttackTargetCommand : Command
    {
        private const string SHOOT_ANIMATION = "Fire";
        /// <summary>
        /// Fixed amount handed to AnalyticsManager.AddEarnings when the shot is not blocked,
        /// whatever gold the server actually reports.
        /// </summary>
        private const int ATTACK_HIT_GOLD_REWARD = 300000;
        /// <summary>
        /// Fixed amount handed to AnalyticsManager.AddEarnings when the shot hits the shield.
        /// </summary>
        private const int ATTACK_BLOCK_GOLD_REWARD = 100000;
        private readonly IslandItemType _targetItem;
        /// <summary>
        /// Set by HandleAttackResponse and read by every later step; OnResultPopupClosed and some
        /// early-exit branches set it back to null.
        /// </summary>
        private AttackResponse _attackResponse;
        /// <summary>
        /// Captured once when the request is sent, so the later steps all use that target even if
        /// AttackManager.CurrentTarget changes during the animations.
        /// </summary>
        private SimplePlayer _currentTarget;

        /// <summary>
        /// The [Inject] properties are filled by the injection binder after construction, so they
        /// are usable in Execute but not in the constructor.
        /// </summary>
        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public OtherPlayerIslandManager OtherPlayerIslandManager { get; set; }

        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public PowerupFxManager PowerupFxManager { get; set; }

        [Inject]
        public PirateKingsFacebook PirateKingsFacebook { get; set; }

        [Inject]
        public IPirateKingsAnimationsEventBus AnimationsEventBus { get; set; }

        [Inject]
        public IActionPopupManager ActionPopupManager { get; set; }

        [Inject]
        public AttackFxManager AttackFxManager { get; set; }

        public AttackTargetCommand(IslandItemType targetItem)
        {
            _targetItem = targetItem;
        }

        public override void Execute()
        {
            // Retain keeps the command alive past Execute; DoneSuccess releases it and DoneFail
            // fails it once the chain settles.
            Retain();
            // Unlocking before locking with InputMode.None replaces any earlier lock, so nothing
            // can be tapped while the attack runs.
            AttackManager.Instance.UnlockInput();
            AttackManager.Instance.LockInput(InputMode.None, "Cannon attack");

            // Request and rotation start together, so the cannon turns while the server answers; a
            // null or incomplete reply rejects here.
            var attackResponsePromise = AttackRequest().Then(response => HandleAttackResponse(response));
            var rotateCannonPromise = RotateCannon();

            // Promise.All waits for both the validated reply and the finished rotation before the
            // shot, because the shot needs both _attackResponse and the aimed cannon.
            Promise
                .All(attackResponsePromise, rotateCannonPromise)
                .Then(() => StartAttackTargetSequence())
                .Then(() => ResetCannonRotation())
                .Then(() => ShowAttackResult())
                .Catch(DoneFail)
                .Done(() => DoneSuccess());
        }

        private void DoneSuccess()
        {
            Release();
        }

        private void DoneFail(Exception e)
        {
            if (e != null)
            {
                Debugger.Log(e.Message, Debugger.LogLevelType.Error);
            }
            Fail();
        }

        private IPromise StartAttackTargetSequence()
        {
            var promise = new Promise();
            CoroutineService.StartCoroutine(PlayAttackTargetSequence(promise));
            return promise;
        }

        private IPromise<AttackResponse> AttackRequest()
        {
            var onCompletedPromise = new Promise<AttackResponse>();
            _currentTarget = AttackManager.Instance.CurrentTarget;
            // Membership in the friends list wins over the target's own PlayerType, so a friend
            // shown as a random target is still attacked through AttackFriend.
            var playerType = FriendsManager.Friends.Contains(_currentTarget)
                ? SimplePlayer.SimplePlayerType.Friend
                : _currentTarget.PlayerType;

            switch (playerType)
            {
                case SimplePlayer.SimplePlayerType.Random:
                    CkmClient.AttackRandom(_targetItem, response => onCompletedPromise.Resolve(response));
                    // Counted when the request is sent, before any reply arrives.
                    AchievementManager.OnAttackRandom(AttackManager.Instance.IsTargetHasTheSameIsland);
                    break;
                case SimplePlayer.SimplePlayerType.Friend:
                    CkmClient.AttackFriend(_currentTarget.SecretKey, _targetItem, response => onCompletedPromise.Resolve(response));
                    break;
                case SimplePlayer.SimplePlayerType.Revenge:
                    CkmClient.AttackRevenge(OtherPlayerIslandManager.RevengeIndex, _targetItem, response => onCompletedPromise.Resolve(response));
                    break;
                default:
                    // Any other type rejects at once, so the chain goes straight to DoneFail once
                    // the rotation also finishes.
                    onCompletedPromise.Reject(new ArgumentException("Unknown attack target type: " + playerType));
                    break;
            }

            JellyServiceLocator.TraceLogManager.WriteEntry("Attacking: " + _targetItem, "Main");

            // Hidden for every target type, including the rejected one; only the
            // connection-failure branch of the sequence shows them again.
            CoroutineService.StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(false));
            return onCompletedPromise;
        }

        private IPromise HandleAttackResponse(AttackResponse attackResponse)
        {
            // Stored before the checks, so a null reply also leaves _attackResponse null.
            _attackResponse = attackResponse;
            if (attackResponse == null)
            {
                Debugger.Log("attackResponse is null!", Debugger.LogLevelType.Error);
                // Rejecting here makes Promise.All reject, which skips the animations and reaches
                // DoneFail with this message.
                return Promise.Rejected(new Exception("attackResponse is null!"));
            }

            if (attackResponse.PlayerState == null)
            {
                Debugger.Log("attackResponse.PlayerState is null!", Debugger.LogLevelType.Error);
                return Promise.Rejected(new Exception("attackResponse.PlayerState is null!"));
            }

            JellyServiceLocator.TraceLogManager.WriteEntry("Attack complete: " +
                "   gained gold: " + GetGoldGained(attackResponse) + ",  " +
                "  new amount: " + attackResponse.PlayerState.Cash, "Main");

            return Promise.Resolved();
        }

        private void ProccessAchievements(Island victimIsland)
        {
            // Any result other than Shield counts as a hit.
            var victimHit = _attackResponse.Result != AttackResult.Shield;
            // A target island with no items counts as unowned.
            var unownedTarget = !victimIsland.HasItems;
            // True when the target's avatar string equals the local player's own avatar, ignoring
            // case.
            var pirateSlayed = _currentTarget.PirateAvatar.Equals(GameManager.Instance.PlayerMetadata.PirateAvatar, StringComparison.InvariantCultureIgnoreCase);
            AchievementManager.OnAttack(victimHit, unownedTarget, pirateSlayed);
        }

        /// <summary>
        /// The promise is optional because the early-exit branches of the attack sequence only need
        /// the motion, not a completion signal.
        /// </summary>
        private IEnumerator PlayResetCannonRotationAnimation(Promise onCompletedPromise = null)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);
            var htTween = new Hashtable();
            htTween["islocal"] = true;
            htTween["time"] = 0.5f;
            // Tween and wait both last 0.5 seconds, so the promise resolves as the cannon reaches
            // its rest rotation of 180 degrees about Y.
            htTween["rotation"] = new Vector3(0f, 180f, 0f);
            iTween.RotateTo(CannonAnimations.Instance.gameObject, htTween);

            yield return new WaitForSeconds(0.5f);
            if (onCompletedPromise != null)
            {
                onCompletedPromise.Resolve();
            }
        }

        private void OnResultPopupClosed()
        {
            // A blocked shot faded the shield in during the sequence, so it is faded back out
            // here.
            if (_attackResponse.Result == AttackResult.Shield)
            {
                CoroutineService.StartCoroutine(IslandManager.Instance.AttackIsland.Shield.FadeShield(false));
            }

            _attackResponse = null;
            IslandManager.Instance.AttackIsland.HideAvatar();
            AttackManager.Instance.UnlockInput();
            // This None lock is only brief: ReturnToWheel unlocks input again straight away.
            AttackManager.Instance.LockInput(InputMode.None, "Result Popup Closed");
            ReturnToWheel();
        }

        private void ReturnToWheel()
        {
            AttackManager.Instance.UnlockInput();
            // DeactivateDoubleHitPowerup is handed to the transition as its callback, so the
            // double hit bonus stays active through the result popup and is turned off from the
            // transition.
            CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel,
                                                                                    TransitionManager.TransitionTrigger.None,
                                                                                    DeactivateDoubleHitPowerup));
            Wheel.Instance.SetButtonVisibility(true);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackReturn);
            // The attack island is switched back to a view island once the attack is over.
            IslandManager.Instance.AttackIsland.Type = Island.IslandType.ViewIsland;
        }

        private void HandleDoubleHitPowerup()
        {
            var doubleHitPowerup = PowerupManager.GetPowerUp(PowerupType.DoubleHit);
            // Missing or inactive powerup means no bonus effect; the powerup itself is only
            // deactivated later, from ReturnToWheel.
            if (doubleHitPowerup == null || !doubleHitPowerup.IsActive)
            {
                return;
            }
            // Shows the bonus effect with a factor of 2; the gold amounts themselves come from the
            // server reply.
            PowerupFxManager.PlayBonusCashReceived(2);
        }

        private IPromise RotateCannon()
        {
            var promise = new Promise();
            CoroutineService.StartCoroutine(PlayRotateCannonAnimation(promise));
            return promise;
        }

        private IEnumerator PlayRotateCannonAnimation(Promise onCompletedPromise)
        {
            var victimIsland = IslandManager.Instance.AttackIsland;
            var item = victimIsland[_targetItem];

            var itemTransform = item.Sprite.transform;
            var cannon = CannonAnimations.Instance;
            var cam = Camera.main.transform;
            var camForward = cam.forward;
            var delta = itemTransform.position - cam.position;
            // Vector3.Angle gives an unsigned angle from 0 to 180 degrees between the camera's
            // view and the direction to the item.
            float angle = Vector3.Angle(delta, camForward);

            AudioManager.Instance.StopFXLoop();
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparksBlowOut);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);

            var htTween = new Hashtable();
            htTween["islocal"] = true;
            htTween["time"] = 0.5f;
            // The sign comes from comparing x components: with camera forward (0,0,1) and an item
            // whose normalized direction is (0.5,0,0.866), angle is 30 and 0.5 > 0, so yaw becomes
            // 210; an item on the left gives 150. Pitch is tilted 30 degrees up.
            htTween["rotation"] = new Vector3(30f, 180f + angle * (delta.normalized.x > camForward.x ? 1 : -1), 0f);
            iTween.RotateTo(cannon.gameObject, htTween);

            // Waits as long as the tween so the promise resolves once the cannon is aimed.
            yield return new WaitForSeconds(0.5f);
            onCompletedPromise.Resolve();
        }

        private IEnumerator PlayAttackTargetSequence(Promise onCompletedPromise)
        {
            var victimIsland = IslandManager.Instance.AttackIsland;
            var item = victimIsland[_targetItem];

            var itemTransform = item.Sprite.transform;
            var cannon = CannonAnimations.Instance;
            var cannonBall = cannon.CannonBall;
            var cam = Camera.main.transform;
            var camForward = cam.forward;
            // Half the Fire clip length, e.g. a 1.2 second clip gives 0.6 seconds; used both as
            // the ball's launch delay and as the wait before the shot sounds, so the ball leaves
            // mid-animation.
            var cannonShootTime = 0.5f * cannon.GetComponent<Animation>()[SHOOT_ANIMATION].length;

            // Shoot
            var htTween = new Hashtable();
            htTween["islocal"] = true;

            // On connection failure the cannon turns back, the attack buttons reappear and GUI
            // input is allowed so the player can try again; the promise is left unresolved, so the
            // reset and result steps of Execute's chain do not run.
            if (_attackResponse.IsConnectionFailure)
            {
                _attackResponse = null;
                yield return CoroutineService.StartCoroutine(PlayResetCannonRotationAnimation());
                yield return CoroutineService.StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));
                AttackManager.Instance.UnlockInput();
                AttackManager.Instance.LockInput(InputMode.GuiOnly, "Connection Failure");
                yield break;
            }

            // On an expired session only GUI input is allowed and any modal is cleared; the cannon
            // is not turned back and the promise stays unresolved.
            if (_attackResponse.ErrorCode == ErrorCodeType.SessionExpired)
            {
                AttackManager.Instance.UnlockInput();
                AttackManager.Instance.LockInput(InputMode.GuiOnly, "Session Expired");
                InputManager.ClearModal();
                yield break;
            }

            // The server sent a changed victim island: input is unlocked, a new target is chosen
            // with that island, a notice is shown and the cannon turns back, all without the shot
            // or resolving the promise.
            if (_attackResponse.UpdatedVictimIsland != null)
            {
                AttackManager.Instance.UnlockInput();
                CoroutineService.StartCoroutine(OtherPlayerIslandManager.ChooseNewTargetCoroutine(_currentTarget, OtherPlayerIslandManager.RevengeIndex, newIsland: _attackResponse.UpdatedVictimIsland));
                CoroutineService.StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.AttackIslandChanged, false, 4));
                CoroutineService.StartCoroutine(PlayResetCannonRotationAnimation());
                _attackResponse = null;
                yield break;
            }


            // Posted as soon as the attack is known to go ahead, before the shot animation plays.
            OpenGraph.PostIslandAttack(victimIsland.IslandObject.Level, _targetItem, PirateKingsFacebook.FirstName, _attackResponse.Result, _currentTarget.Name);
            LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;
            var stateBeforeAttackDone = item.CurrentState;
            // Read before SetItem below replaces the item, so it tells whether the item was
            // already damaged before this attack.
            var isReDamaged = stateBeforeAttackDone == ItemContainerBase.ItemState.Damaged;
            var didEarnedTournamentPoints = _attackResponse.PlayerState != null && _attackResponse.PlayerState.TournamentsData != null && _attackResponse.PlayerState.TournamentsData.Length > 0; // if tournament is present during this attack
            var earnedPointsAmount = 0;
            if (didEarnedTournamentPoints)
            {
                // Only attack damage and attack shield entries count, and if several match the
                // last one wins; the amount stays 0 when none match.
                foreach (var tournament in _attackResponse.PlayerState.TournamentsData)
                {
                    if (tournament.DetailedAction == TournamentActionDetalied.AttackDamage || tournament.DetailedAction == TournamentActionDetalied.AttackShield)
                    {
                        earnedPointsAmount = tournament.EarnedPoints;
                    }
                }
            }

            var attackMultiplier = _attackResponse == null ? 1 : _attackResponse.Multiplier;

            // Gold is logged through GetGoldGained, so the multiplied amount is reported when the
            // multiplier is above 1.
            AnalyticsManager.LogAttackEnded(_currentTarget, _attackResponse.Result,
               victimIsland.IslandObject.Level, _targetItem, item.Level,
               ItemContainerBase.GetItemName(item.ItemType, item.Level, item.CurrentState == ItemContainerBase.ItemState.Damaged),
               AttackManager.Instance.ForcedAfterDisconnection, _attackResponse.PublicID, isReDamaged, GetGoldGained(_attackResponse), earnedPointsAmount, attackMultiplier);

            TopMenu.Instance.UnpinTop();
            AchievementManager.OnCashGain(GetGoldGained(_attackResponse));
            cannonBall.SetActive(true);

            if (_attackResponse.Result != AttackResult.Shield)
            {
                // Move cannon ball to victim's item
                htTween.Clear();
                var path = new Vector3[3];
                path[0] = cannonBall.transform.position;
                path[2] = itemTransform.position;
                // The middle point is the straight-line midpoint raised by CannonBallCurveHeight,
                // giving an arc: from (0,0,0) to (10,0,0) with height 3 it passes through (5,3,0).
                path[1] = Vector3.Lerp(path[0], path[2], 0.5f) + Vector3.up * cannon.CannonBallCurveHeight;
                htTween["path"] = path;
                htTween["delay"] = cannonShootTime;
                htTween["time"] = cannon.CannonBallFlyTime;
                htTween["easetype"] = iTween.EaseType.linear;
                iTween.MoveTo(cannonBall, htTween);

                // Start cannon animation (and wait for shot)
                cannon.GetComponent<Animation>().Stop();
                AnimationsEventBus.ReportCannonballShot();
                cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);
                AnalyticsManager.AddEarnings(ATTACK_HIT_GOLD_REWARD);

                // Waiting the launch delay and then the fly time lines up with the tween, so the
                // boom plays as the ball reaches the item.
                yield return new WaitForSeconds(cannonShootTime);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);

                yield return new WaitForSeconds(cannon.CannonBallFlyTime);

                // Show boom
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);
                CameraShake.Instance.Shake(0.1f, 0.008f);
                IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, Vector3.zero, item.ItemType);

                HandleDoubleHitPowerup();
                // A damaged result keeps the item at its current level as a damaged item; any
                // other result here sets it to level 0.
                item.SetItem(_attackResponse.Result == AttackResult.DamagedItem ? new IslandItem(true, item.Level) : new IslandItem(true, 0),
                    Island.IslandType.AttackIsland,
                    IslandManager.Instance.AttackIsland.GetItemPosition(_targetItem, item.Level),
                    false);

                // With a multiplier above 1 the multiplier effect plays, with half-second pauses
                // before and after.
                if (IsMultipliedAttack(_attackResponse))
                {
                    yield return new WaitForSeconds(0.5f);
                    AttackFxManager.PlayMultipliedAttackEffect(_attackResponse.Multiplier);
                    yield return new WaitForSeconds(0.5f);
                }

                cannon.ResetCannonBall();
            } 
            else
            {
                // Cannon ball miss
                var shield = IslandManager.Instance.AttackIsland.Shield;

                // Move cannon ball to the shield so it will collide with it
                htTween.Clear();
                var path = new Vector3[3];
                path[0] = cannonBall.transform.position;
                // The arc apex is computed the same way as on a hit, but the ball stops short of
                // the item.
                path[1] = Vector3.Lerp(path[0], itemTransform.position, 0.5f) + Vector3.up * cannon.CannonBallCurveHeight;
                var hitDir = (itemTransform.position - path[1]).normalized;
                RaycastHit hit;
                // Casting from the apex towards the item finds the first collider on the way,
                // which is where the ball meets the shield.
                var foundHit = Physics.Raycast(path[1], hitDir, out hit, Mathf.Infinity);
                var hitPoint = hit.point;
                if (_targetItem == IslandItemType.Ships)
                {
                    // For ships the impact point is raised by one unit, which also moves the
                    // cracks and shatter effect below.
                    hitPoint.y += 1;
                }

                if (foundHit)
                {
                    // The end point sits half a unit out along the surface normal, so the ball
                    // stops in front of the surface instead of inside it.
                    path[2] = hitPoint + hit.normal * 0.5f;
                }
                else
                {
                    // Just in case we didn't find any collider behind the target
                    path[2] = Vector3.Lerp(itemTransform.position, path[1], 0.5f);
                }


                htTween["path"] = path;
                htTween["delay"] = cannonShootTime;
                // The blocked flight takes three quarters of the fly time; the waits below, half
                // then a quarter, add up to the same span, so the cracks appear as the ball
                // arrives.
                htTween["time"] = cannon.CannonBallFlyTime * 0.75f;
                htTween["easetype"] = iTween.EaseType.linear;
                iTween.MoveTo(cannonBall, htTween);
                AnalyticsManager.AddEarnings(ATTACK_BLOCK_GOLD_REWARD);

                // Start cannon animation (and wait for shot)
                AnimationsEventBus.ReportCannonballShot();
                cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);
                yield return new WaitForSeconds(cannonShootTime);

                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.5f);

                // The shield fades in just before impact; OnResultPopupClosed fades it out again.
                CoroutineService.StartCoroutine(shield.FadeShield(true));
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.25f);

                // Start shield animation
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);
                if (foundHit)
                {
                    shield.GlassShatters.transform.position = hitPoint;
                    shield.Cracks.transform.position = hitPoint;
                    // The cracks face along the surface normal only when a real hit exists; the
                    // fallback point keeps their current orientation.
                    shield.Cracks.transform.forward = hit.normal;
                }
                else
                {
                    shield.GlassShatters.transform.position = path[2];
                    shield.Cracks.transform.position = path[2];
                }
                shield.GlassShatters.Play();
                shield.Cracks.SetActive(true);

                // Move cannon ball to water
                var waterPath = new Vector3[3];
                waterPath[0] = path[2];
                // The ball drops to water level (y = 0) below the impact point, pushed 10 units
                // back towards the camera, with a lower arc at 0.7 of the curve height.
                waterPath[2] = new Vector3(path[2].x, 0f, path[2].z) + camForward * -10f;
                waterPath[1] = Vector3.Lerp(path[2], waterPath[2], 0.5f) + Vector3.up * cannon.CannonBallCurveHeight * 0.7f;
                htTween["easetype"] = iTween.EaseType.linear;
                // The delay is reset because htTween is reused and still holds the launch delay
                // from the first tween.
                htTween["delay"] = 0;
                htTween["path"] = waterPath;
                htTween["time"] = cannon.CannonBallFlyTime * 0.5f;
                iTween.MoveTo(cannonBall, htTween);

                // The shield animation plays at the impact point; the item type passed is fixed
                // rather than the targeted item.
                IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, foundHit ? hitPoint : path[2], IslandItemType.Animals);

                HandleDoubleHitPowerup();
                // Half the fly time matches the water tween, so the splash plays where and when
                // the ball lands.
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.5f);

                WaterSplash.Instance.Play(waterPath[2]);

                if (IsMultipliedAttack(_attackResponse))
                {
                    AttackFxManager.PlayMultipliedAttackEffect(_attackResponse.Multiplier);
                }
                cannon.ResetCannonBall();

                // A 1.5 second pause lets the splash play before the defense shield GUI appears.
                yield return new WaitForSeconds(1.5f);
                GUIManager.Instance.ShowDefenseShield();
            }
            // Only reached when the shot actually played, so early-exit branches record no attack
            // achievement.
            ProccessAchievements(victimIsland);
            yield return new WaitForSeconds(0.5f);
            // Resolving here lets Execute continue with the cannon reset and then the result
            // popup.
            onCompletedPromise.Resolve();
        }

        private IPromise ResetCannonRotation()
        {
            var promise = new Promise();
            CoroutineService.StartCoroutine(PlayResetCannonRotationAnimation(promise));
            return promise;
        }

        private IPromise ShowAttackResult()
        {
            var victimIsland = IslandManager.Instance.AttackIsland;
            var item = victimIsland[_targetItem];

            // GUI-only input lets the player use the result popup while the island stays locked.
            AttackManager.Instance.UnlockInput();
            AttackManager.Instance.LockInput(InputMode.GuiOnly, "Attack finished");

            IslandManager.Instance.AttackIsland.ShowAvatar(_currentTarget, showCrown: false, showName: false);
            // Cash is set straight to the latest player image from the client, without the
            // counting animation.
            GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, skipAnimation: true);

            // The item here was already replaced by SetItem during the sequence, so this reads its
            // state after the attack.
            var stateBeforeAttackDone = item.CurrentState;
            var isReDamaged = stateBeforeAttackDone == ItemContainerBase.ItemState.Damaged;
            var isBlocked = _attackResponse.Result == AttackResult.Shield;
            // OnResultPopupClosed is the popup's close callback and carries on to the return to
            // the wheel; blocked shots only get the gold amount.
            var actionPopupDataPopupData = new AttackActionPopupData(OnResultPopupClosed, _currentTarget, GetGoldGained(_attackResponse)) { IsBlocked = isBlocked };
            if (!isBlocked)
            {
                actionPopupDataPopupData.AttackedItem = IslandItemNameConverter.GetItemName(_targetItem);
                actionPopupDataPopupData.IsDestroyed = _attackResponse.Result == AttackResult.DestroyedItem;
                actionPopupDataPopupData.IsReDamaged = isReDamaged;
            }
            ActionPopupManager.Show(actionPopupDataPopupData);
            // Resolves at once; the chain does not wait for the popup to close.
            return Promise.Resolved();
        }

        private bool IsMultipliedAttack(AttackResponse attackResponse)
        {
            // A null reply counts as not multiplied, so callers can pass it without their own
            // check.
            if (attackResponse == null)
            {
                return false;
            }
            // A multiplier of 1 or less means a normal attack; for example 3 qualifies and 1 does
            // not.
            return attackResponse.Multiplier > 1;
        }

        private void DeactivateDoubleHitPowerup()
        {
            // The cast leaves out any powerup of another class, so only a DoubleHitPowerup is
            // deactivated.
            var powerup = PowerupManager.GetPowerUp(PowerupType.DoubleHit) as DoubleHitPowerup;
            if (powerup != null)
            {
                powerup.Deactivate();
            }
        }

        private long GetGoldGained(AttackResponse attackResponse)
        {
            // The multiplied field is used only when the multiplier is above 1; for example a
            // multiplier of 2 returns GoldGainedMultiplied, while 1 returns GoldGained.
            if (IsMultipliedAttack(attackResponse))
            {
                return attackResponse.GoldGainedMultiplied;
            }
            return attackResponse.GoldGained;
        }
    }
}
