/*
 * Plays the visual effects for powerups around the wheel: the bottle flight after a store
 * purchase, the on and off effects for each powerup type, the spin bar switch for the spin cap,
 * and the bonus text on cash spins. A purchase starts in PlayStorePowerupPurchasedFx, which stores
 * the callbacks, positions and type in fields and spawns the bottle model. Animation states
 * reported on the event bus then carry it on: Prep tweens the bottle to the centre of the view,
 * which fires onReachedCenter and the start effect, and GoToWheel destroys the bottle, fires
 * onFxComplete and plays a bottle-break burst. Start must build the model lookup before any
 * purchase effect runs, and OnDestroy removes the handlers that Start and ListenToWheelSpinSignal
 * add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;
using PirateKings.Assets.Scripts.Game.Powerups;
using PirateKings.Framework.Services;
using UnityEngine;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using Smackware.TWeener;
using Smackware.Promises;
using TMPro;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class PowerupFxManager : MonoBehaviour
    {
        /// <summary>
        /// Trigger set on the pick axe animator by PlayFastMinersPurchaseAnimation.
        /// </summary>
        private const string PLAY_PICK_AXE_ANIMATION_TRIGGER_NAME = "play_pick_axe_animation";
        /// <summary>
        /// Passed as the second argument of every SpinBar.SetNewTimeToPlay call here, next to
        /// _spinsCapBarSpeed.
        /// </summary>
        private const float SPINS_CAP_BAR_MOVEMENT_SPEED = 2f;
        private const int WHEEL_CAMPAIGN_MULTIPLIER = 2;

        #region Inject Data

        /// <summary>
        /// Listened to from ListenToWheelSpinSignal. OnDestroy checks it for null before removing
        /// the listener.
        /// </summary>
        [Inject]
        public WheelSpinEndSignal SpinEndSignal { get; set; }

        /// <summary>
        /// Used to look up powerups by type and to check whether they are active.
        /// </summary>
        [Inject]
        public IPowerupManager PowerupManager { get; set; }

        #endregion

        #region Unity Fields
        /// <summary>
        /// _fxUiCanvas becomes the parent of each bonus cash text that PlayBonusCashReceived
        /// spawns.
        /// </summary>
        [Header("Cash Multiplier")]
        [SerializeField] private Transform _fxUiCanvas;
        /// <summary>
        /// Its "IsVisible" bool shows or hides the cash multiplier. Its transform also parents the
        /// bottle-break particles.
        /// </summary>
        [SerializeField] private Animator _wheelCenterPieceAnimator;
        [SerializeField] private GameObject _cashMultiplierTextPrefab;
        /// <summary>
        /// Switched on and off only through SetSpinRegenerationEffect.
        /// </summary>
        [SerializeField] private GameObject _fasterSpinRegenerationParticles;
        /// <summary>
        /// The four bottle-break prefabs are chosen by powerup type in PlayBottleBreak. MinersSpeed
        /// has none.
        /// </summary>
        [SerializeField] private ParticleSystem _magentaBottleBreakParticles;
        [SerializeField] private ParticleSystem _orangeBottleBreakParticles;
        [SerializeField] private ParticleSystem _yellowBottleBreakParticles;
        [SerializeField] private ParticleSystem _blackBottleBreakParticles;
        [Space(10)]
        [Header("Double Hit")]
        [SerializeField] private GameObject _doubleHitPowerupCannonIndicator;

        [Space(10)]
        [SerializeField] private PowerupTypeToModel[] _powerupTypeToModel;
        /// <summary>
        /// FXCamera locates the centre of the view that the bottle flies to.
        /// </summary>
        [SerializeField] private Camera FXCamera;
        [SerializeField] private Animator _pickAxeAnimationController;
        [Range(0.5f, 2f)]
        [SerializeField] private float _spinsCapBarSpeed = 1.5f;
        #endregion

        #region Private Fields
        private IDictionary<PowerupType, GameObject> _modelsData;
        /// <summary>
        /// These fields hold one purchase effect at a time. Starting another purchase before the
        /// first finishes replaces its model, callbacks, positions and type.
        /// </summary>
        private GameObject _powerupModel;
        private Action _onFxComplete;
        private Action _onReachedCenter;
        private Vector3 _startPosition;
        /// <summary>
        /// Also the spawn point of the bonus cash text. It stays Vector3.zero until a purchase
        /// effect has computed it.
        /// </summary>
        private Vector3 _centerScreenPos;
        private Action _pickAxeAnimationEndedCallback;
        private PowerupType _powerupType;
        #endregion

        #region Unity Methods

        /// <summary>
        /// Removes the whole game object when the login variables turn powerups off.
        /// </summary>
        private void Awake()
        {
            if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled == false)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Models are indexed before the handlers are added. The pick axe event is hooked only if a
        /// MinersSpeed powerup exists at this point.
        /// </summary>
        void Start()
        {
            InitalizeModels();
            JellyServiceLocator.AnimationsEventBus.PowerupAnimationStateCompleted += OnPowerupAnimationStateCompleted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationStarted += OnWheelSwitchAnimationStarted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationEnded += OnWheelSwitchAnimationEnded;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;

            if (PowerupManager.IsPowerupExists(PowerupType.MinersSpeed))
            {
                SubscribeToPickAxeAnimationEvents();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription if this runs more
        /// than once. With no animator or no matching behaviour, nothing is hooked.
        /// </summary>
        private void SubscribeToPickAxeAnimationEvents()
        {
            if (_pickAxeAnimationController == null)
            {
                return;
            }

            var behaviour = _pickAxeAnimationController.GetBehaviour<PickAxeAnimationEndedBehavior>();

            if (behaviour != null)
            {
                behaviour.PickAxeAnimationEnded -= OnPickAxeAnimationEnded;
                behaviour.PickAxeAnimationEnded += OnPickAxeAnimationEnded;
            }

        }

        private void UnsubscribeFromPickAxeAnimationEvents()
        {
            if (_pickAxeAnimationController == null)
            {
                return;
            }

            var behaviour = _pickAxeAnimationController.GetBehaviour<PickAxeAnimationEndedBehavior>();
            if (behaviour != null)
            {
                behaviour.PickAxeAnimationEnded -= OnPickAxeAnimationEnded;
            }
        }

        /// <summary>
        /// Hides the regeneration particles when a camera transition starts from the Wheel state
        /// while the powerup is active. OnCameraTransitionEnd shows them again once a transition
        /// ends on the Wheel.
        /// </summary>
        private void OnCameraTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState)
        {
            bool isActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            bool cameraTransferingToWheel = isActive && startState == TransitionManager.TransitionState.Wheel;
            if (cameraTransferingToWheel)
            {
                SetSpinRegenerationEffect(false);
            }
        }

        /// <summary>
        /// Returns false both for a type that was never loaded (a null lookup) and for one that is
        /// loaded but inactive.
        /// </summary>
        private bool IsPowerUpActive(PowerupType powerupType)
        {
            PowerupBase powerupBase = PowerupManager.GetPowerUp(powerupType);
            bool isActive = powerupBase != null && powerupBase.IsActive;
            return isActive;
        }

        private void OnCameraTransitionEnd(TransitionManager.TransitionState endState)
        {
            bool isActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            bool cameraTransferingToWheel = isActive && endState == TransitionManager.TransitionState.Wheel;
            if (cameraTransferingToWheel)
            {
                SetSpinRegenerationEffect(true);
            }
        }

        /// <summary>
        /// The callback is cleared after it runs, so each PlayFastMinersPurchaseAnimation call gets
        /// at most one callback.
        /// </summary>
        private void OnPickAxeAnimationEnded()
        {
            _pickAxeAnimationEndedCallback.SafeInvoke();
            _pickAxeAnimationEndedCallback = null;
        }

        /// <summary>
        /// The bottle animator's completed states drive the purchase effect. Prep starts the tween
        /// to the centre. GoToWheel ends the effect. Any other state is ignored.
        /// </summary>
        private void OnPowerupAnimationStateCompleted (PowerupBottleAnimationState state)
        {
            switch (state)
            {
                case PowerupBottleAnimationState.GoToWheel:
                    Destroy(_powerupModel);
                    _onFxComplete.SafeInvoke();
                    _onFxComplete = null;
                    StartCoroutine(PlayBottleBreak());
                    break;
                case PowerupBottleAnimationState.Prep:
                    TweenPowerupBottleToCenter();
                    break;
            }
        }

        /// <summary>
        /// The prefab is picked from _powerupType before the first yield, so a later purchase
        /// cannot change it mid-run. The instance keeps its local transform under the wheel centre
        /// piece and is destroyed after one particle duration. A type with no prefab, such as
        /// MinersSpeed, ends at once.
        /// </summary>
        private IEnumerator PlayBottleBreak()
        {
            ParticleSystem particleSystemPrefab = null;
            
            switch (_powerupType)
            {
                case PowerupType.CashMultiplier:
                    particleSystemPrefab = _yellowBottleBreakParticles;
                    break;

                case PowerupType.SpinCap:
                    particleSystemPrefab = _magentaBottleBreakParticles;
                    break;

                case PowerupType.SpinRegeneration:
                    particleSystemPrefab = _orangeBottleBreakParticles;
                    break;

                case PowerupType.DoubleHit:
                    particleSystemPrefab = _blackBottleBreakParticles;
                    break;
            }

            if (particleSystemPrefab != null)
            {
                ParticleSystem particleSystemInstance = Instantiate(particleSystemPrefab);
                particleSystemInstance.transform.SetParent(_wheelCenterPieceAnimator.transform, false);
                particleSystemInstance.Play();
                yield return new WaitForSeconds(particleSystemInstance.duration);
                Destroy(particleSystemInstance.gameObject);
            }
        }

        /// <summary>
        /// Builds the type-to-model lookup that PlayStorePowerupPurchasedFx indexes. A duplicate
        /// type is skipped, not added twice.
        /// </summary>
        private void InitalizeModels()
        {
            _modelsData = new Dictionary<PowerupType, GameObject>();
            foreach (PowerupTypeToModel pair in _powerupTypeToModel)
            {
                if (!_modelsData.ContainsKey(pair.Type))
                {
                    _modelsData.Add(pair.Type, pair.Model);
                }
            }
        }
        #endregion
    /*
     * 
     * Mandatory initialization
     * 
     */
    #region Spin Mechanics
    [PostConstruct]
        public void ListenToWheelSpinSignal()
        {
            // Runs after injection. From then on, every wheel spin result reaches OnWheelSpinEnd.
            SpinEndSignal.AddListener(OnWheelSpinEnd);
        }

        /// <summary>
        /// Shows bonus text only for cash segments, and only while a CashMultiplierPowerup exists
        /// and is active. Every other segment type returns at once.
        /// </summary>
        private void OnWheelSpinEnd(WheelSegmentEconomy economy)
        {
            if (economy.EconomyType != WheelEconomyType.Cash)
            {
                return;
            }
            
            var storeItemCashMultiplier = PowerupManager.GetPowerUp(PowerupType.CashMultiplier) as CashMultiplierPowerup;

            if (storeItemCashMultiplier != null && storeItemCashMultiplier.IsActive)
            {
                PlayBonusCashReceived(storeItemCashMultiplier.Multiplier);
            }
        }

        /// <summary>
        /// The multiplier is appended to whatever text the prefab already holds. For example, a
        /// label reading "x" would become "x3" for multiplier 3.
        /// </summary>
        public void PlayBonusCashReceived(int multiplier)
        {
            var bonusObj = Instantiate(_cashMultiplierTextPrefab, _centerScreenPos, Quaternion.identity);
            // Because worldPositionStays is false, _centerScreenPos ends up as the local position
            // under the canvas.
            bonusObj.transform.SetParent(_fxUiCanvas, false);
            bonusObj.GetComponentInChildren<TextMeshProUGUI>().text += multiplier;
        }
        #endregion

        #region Powerup Purchased FXs

        /// <summary>
        /// Only one pending callback is kept, so calling again before the animation ends replaces
        /// it. It fires only if Start hooked the pick axe event, which requires a MinersSpeed
        /// powerup at startup.
        /// </summary>
        public void PlayFastMinersPurchaseAnimation(Action animationEndCallback)
        {
            _pickAxeAnimationEndedCallback = animationEndCallback;
            _pickAxeAnimationController.SetTrigger(PLAY_PICK_AXE_ANIMATION_TRIGGER_NAME);
        }

        /// <summary>
        /// The type must have a model in _modelsData, or the dictionary indexer throws
        /// KeyNotFoundException. The model needs a MeshRenderer and an Animator in its children.
        /// </summary>
        public void PlayStorePowerupPurchasedFx(GameObject powerupIcon, PowerupType powerupType, Action onReachedCenter, Action onFxComplete)
        {
            _onFxComplete = onFxComplete;
            _onReachedCenter = onReachedCenter;

            _powerupType = powerupType;
            GameObject model = _modelsData[powerupType];
            float zOffset = model.GetComponentInChildren<MeshRenderer>().bounds.extents.z;

            _startPosition = powerupIcon.transform.position;
            // Shifts the start back along world z by half the model's depth. For example, an icon
            // at z 0 with extents.z 0.3 gives a start z of -0.3.
            _startPosition = _startPosition - new Vector3(0, 0, zOffset);

            float distance = Vector3.Distance(FXCamera.transform.position, _startPosition);
            // Computes the middle of the view, as far in front of the camera as the start point is
            // from it, so the bottle flies to the centre at about the same depth.
            _centerScreenPos = FXCamera.ViewportToWorldPoint(new Vector3(.5f, .5f, distance));

            _powerupModel = Instantiate(model, _startPosition, Quaternion.identity);
            Animator bottleAnimatorController = _powerupModel.GetComponentInChildren<Animator>();
            bottleAnimatorController.SetTrigger("GoToWheel");

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.BottleJump, false, 0.55f);
        }

        /// <summary>
        /// Needs a Vector3Tween on the spawned model's root object. The rest of the effect
        /// continues only when the tween's promise succeeds.
        /// </summary>
        private void TweenPowerupBottleToCenter()
        {
            Vector3Tween tween = _powerupModel.GetComponent<Vector3Tween>();
            tween.From = _startPosition;
            tween.To = _centerScreenPos;
            Promise tweenPromise = tween.Play();
            tweenPromise.WhenSuccess(OnBottleAnimationReachedCenter);
        }

        /// <summary>
        /// Clears the callback so it fires once per purchase, then plays the start effect with
        /// animation.
        /// </summary>
        private void OnBottleAnimationReachedCenter()
        {
            _onReachedCenter.SafeInvoke();
            _onReachedCenter = null;

            PlayPowerupStartedFx(_powerupType, true);
        }
        #endregion

        #region Powerup Start and Stop FXs

        /// <summary>
        /// When animate is true, transitions play. When false, effects are applied at once, as when
        /// purchased powerups are restored. For CashMultiplier, false jumps straight into the
        /// "Powerup Active" state. MinersSpeed has no effect, and unknown types are logged as
        /// errors.
        /// </summary>
        public void PlayPowerupStartedFx(PowerupType powerupType, bool animate)
        {
            switch (powerupType)
            {
                case PowerupType.CashMultiplier:
                    if (!animate)
                    {
                        _wheelCenterPieceAnimator.Play("Powerup Active");
                    }
                    _wheelCenterPieceAnimator.SetBool("IsVisible", true);
                    break;
                case PowerupType.MinersSpeed:
                    break;
                case PowerupType.SpinCap:
                    TurnOnSpinsCapPowerup(animate);
                    break;
                case PowerupType.SpinRegeneration:
                    SetSpinRegenerationEffect(true);
                    break;
                case PowerupType.DoubleHit:
                    SetDoubleHitEffect(true);
                    break;
                default:
                    Debugger.Log("Trying to play invalid PowerType: " + powerupType, Debugger.LogLevelType.Error);
                    break;
            }
        }

        private void SetDoubleHitEffect(bool isOn)
        {
            _doubleHitPowerupCannonIndicator.SetActive(isOn);
        }

        private void SetSpinRegenerationEffect(bool isOn)
        {
            _fasterSpinRegenerationParticles.SetActive(isOn);
        }


        /// <summary>
        /// The animated path plays the bar's exit effect first. Its callback swaps the texture and
        /// capacity and redraws with the current spins before restoring the old timing. The
        /// immediate path applies the same swap without timing changes. If no SpinCapPowerup is
        /// loaded, it logs and returns.
        /// </summary>
        private void TurnOnSpinsCapPowerup(bool animate)
        {
            var spinCapPowerup = PowerupManager.GetPowerUp(PowerupType.SpinCap) as SpinCapPowerup;
            if (spinCapPowerup == null)
            {
                Debugger.Log("tried to turn on spins cap powerup, but failed to get it -> powerup == null", Debugger.LogLevelType.Error);
                return;
            }

            if (animate)
            {
                SpinBar.Instance.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                SpinBar.Instance.PlaySpinBarExitEffect(() =>
                {
                    SpinBar.Instance.SwitchToSpinsCapTexture();
                    SpinBar.Instance.SetPowerupCapacity(spinCapPowerup.Cap);
                    SpinBar.Instance.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                    SpinBar.Instance.UpdateSpinsBarVisual(GameManager.Instance.Spins);
                    SpinBar.Instance.ReturnOldTimeToPlay();
                });
            }
            else
            {
                SpinBar.Instance.SwitchToSpinsCapTexture();
                SpinBar.Instance.SetPowerupCapacity(spinCapPowerup.Cap);
                SpinBar.Instance.UpdateSpinsBarVisual(GameManager.Instance.Spins);
            }
        }

        #endregion

        /// <summary>
        /// Mirrors PlayPowerupStartedFx, except CashMultiplier only clears "IsVisible" and there is
        /// no immediate variant.
        /// </summary>
        public void PlayPowerupStoppedFx(PowerupType powerupType)
        {
            switch (powerupType)
            {
                case PowerupType.CashMultiplier:
                    _wheelCenterPieceAnimator.SetBool("IsVisible", false);
                    break;
                case PowerupType.MinersSpeed:
                    break;
                case PowerupType.SpinCap:
                    TurnOffSpinsCapPowerup();
                    break;
                case PowerupType.SpinRegeneration:
                    SetSpinRegenerationEffect(false);
                    break;
                case PowerupType.DoubleHit:
                    SetDoubleHitEffect(false);
                    break;
                default:
                    Debugger.Log("Trying to stop invalid PowerType: " + powerupType, Debugger.LogLevelType.Error);
                    break;
            }
        }

        /// <summary>
        /// The regeneration particles are hidden for the whole wheel switch animation.
        /// </summary>
        private void OnWheelSwitchAnimationStarted()
        {
            SetSpinRegenerationEffect(false);
        }

        /// <summary>
        /// Afterwards they return only if the powerup is still active, so one that expired
        /// meanwhile stays hidden.
        /// </summary>
        private void OnWheelSwitchAnimationEnded()
        {
            bool isSpinRegenerationActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            SetSpinRegenerationEffect(isSpinRegenerationActive);
        }

        /// <summary>
        /// Same exit-effect sequence as the animated turn-on, but it restores the regular texture
        /// and resets the capacity.
        /// </summary>
        private void TurnOffSpinsCapPowerup()
        {
            SpinBar.Instance.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
            SpinBar.Instance.PlaySpinBarExitEffect(() =>
            {
                SpinBar.Instance.SwitchToRegularTexture();
                SpinBar.Instance.ResetPowerupCapacity();
                SpinBar.Instance.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                SpinBar.Instance.UpdateSpinsBarVisual(GameManager.Instance.Spins);
                SpinBar.Instance.ReturnOldTimeToPlay();
            });
        }

        /// <summary>
        /// Removes the handlers that Start added, with the same MinersSpeed check for the pick axe.
        /// It drops the spin listener only when a signal was injected.
        /// </summary>
        protected void OnDestroy()
        {
            JellyServiceLocator.AnimationsEventBus.PowerupAnimationStateCompleted -= OnPowerupAnimationStateCompleted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationStarted -= OnWheelSwitchAnimationStarted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationEnded -= OnWheelSwitchAnimationEnded;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;

            if (PowerupManager.IsPowerupExists(PowerupType.MinersSpeed))
            {
                UnsubscribeFromPickAxeAnimationEvents();
            }

            if (SpinEndSignal == null)
            {
                return;
            }

            SpinEndSignal.RemoveListener(OnWheelSpinEnd);
        }
    }
}
