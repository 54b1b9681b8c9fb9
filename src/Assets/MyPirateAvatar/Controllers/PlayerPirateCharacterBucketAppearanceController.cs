/*
 * Shows the player's current pirate avatar inside a bucket object and keeps the bucket's Animator
 * parameters in step with camera transitions, bucket animation events, the side menu and the
 * finish-island sequence. Nothing is spawned at Start: the bucket is instantiated when a tutorial
 * state outside the listed early states arrives before the avatar has been created. Camera and
 * bucket-animation handlers are subscribed only after the avatar's character prefab reference
 * comes back asynchronously. Every public bool reads and writes an Animator parameter, so the
 * Animator holds the shared state. An avatar swap runs in two stages: closing the My Pirates page
 * flags the change and sends the bucket off screen, and the side menu reaching Closed performs the
 * swap through the inventory.
 */
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.GUI.MainMenu;
using MideRel;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
  public class PlayerPirateCharacterBucketAppearanceController : MonoBehaviour
  {
    /// <summary>
    /// Names of bool parameters on the bucket's Animator; each string must match a parameter in
    /// that Animator's controller, or the matching property below reads and writes nothing useful.
    /// </summary>
    private const string IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY = "IsBucketNearTheWheel";
    private const string IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY = "IsBucketNearTheIsland";
    private const string IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY = "IsBucketOutOfScreen";
    private const string IS_CAMERA_DURING_TRANSITION_BOOL_KEY = "IsCameraDuringTransition";
    private const string CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY = "CameraLooksOnTheIsland";
    private const string CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY = "CameraLooksOnTheWheel";
    private const string IS_AVATAR_READY_BOOL_KEY = "IsAvatarReady";
    /// <summary>
    /// Trigger name rather than a bool; it is fired once through the bucket controller to play the
    /// exit animation.
    /// </summary>
    private const string PUT_OUT_OF_SCREEN_TRIGGER_NAME = "PutOutOfScreen";
    private const string CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY = "CameraGoesFromWheelToIsland";
    private const string CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY = "CameraGoesFromIslandToWheel";
    private const string CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY = "CameraGoesFromDailyBonusToWheel";
    private const string CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY = "CameraGoesFromDailyBonusToIsland";
    private const string FINISH_ISLAND_SEQUENCE_PLAYS = "FinishIslandSequencePlays";

    /// <summary>
    /// Prefab instantiated once per bucket creation; it must carry a
    /// PlayerPirateCharacterBucketController, or CreateBucket returns null.
    /// </summary>
    [SerializeField]
    private GameObject _characterBucketPrefab;
    [SerializeField]
    private Transform _bucketInstantiatePosition;

    /// <summary>
    /// Set only when the bucket is created; every bucket operation below needs it assigned first.
    /// </summary>
    private PlayerPirateCharacterBucketController _characterInBucketController;
    private GameObject _bucketGameObject;
    /// <summary>
    /// Becomes true only inside the prefab callback, after the character is actually placed, not
    /// when the bucket object is instantiated.
    /// </summary>
    private bool _isPirateAvatarCreated;
    /// <summary>
    /// Avatar id the bucket showed when the menu opened; closing the My Pirates page compares the
    /// selected id against it to decide whether a swap is needed.
    /// </summary>
    private string _playerAvatarIdBeforeMenuOpened;
    /// <summary>
    /// Target id of a pending or running swap, read by ChangeCurrentPlayerAvatar and its callbacks
    /// rather than passed as an argument.
    /// </summary>
    private string _playerAvatarIdShouldBeSet;
    /// <summary>
    /// Taken from the bucket controller; all bool properties go through it, so reading or writing
    /// them before the bucket exists dereferences null.
    /// </summary>
    private Animator _bucketAnimator;
    /// <summary>
    /// Pending-swap flag, raised when the menu page begins closing and cleared as soon as
    /// ChangeCurrentPlayerAvatar starts.
    /// </summary>
    private bool _pirateAvatarShouldBeChanged;

    private IPirateAvatarsInventory Inventory
    {
      get { return JellyServiceLocator.PirateAvatarsInventory; }
    }

    /// <summary>
    /// Position flag set by the bucket-animation handlers; the three position flags are kept
    /// mutually exclusive.
    /// </summary>
    public bool IsBucketNearTheWheel
    {
      get
      {
        return _bucketAnimator.GetBool(IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY, value);
      }
    }

    public bool IsBucketNearTheIsland
    {
      get
      {
        return _bucketAnimator.GetBool(IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY, value);
      }
    }

    public bool IsBucketOutOfScreen
    {
      get
      {
        return _bucketAnimator.GetBool(IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY, value);
      }
    }

    /// <summary>
    /// True between a camera transition's start and end events.
    /// </summary>
    public bool IsCameraDuringTransition
    {
      get
      {
        return _bucketAnimator.GetBool(IS_CAMERA_DURING_TRANSITION_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(IS_CAMERA_DURING_TRANSITION_BOOL_KEY, value);
      }
    }

    /// <summary>
    /// Both look-on flags are false when the camera rests on any state other than the wheel or the
    /// island view.
    /// </summary>
    public bool CameraLooksOnTheIsland
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY, value);
      }
    }

    public bool CameraLooksOnTheWheel
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY, value);
      }
    }

    /// <summary>
    /// False while a swap is in progress; UpdateAvatarInTheBucket only starts a swap while it is
    /// false.
    /// </summary>
    public bool IsAvatarReady
    {
      get
      {
        return _bucketAnimator.GetBool(IS_AVATAR_READY_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(IS_AVATAR_READY_BOOL_KEY, value);
      }
    }

    /// <summary>
    /// At most one of the four direction flags is true, and only during a transition.
    /// </summary>
    public bool CameraGoesFromWheelToIsland
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY, value);
      }
    }

    public bool CameraGoesFromIslandToWheel
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY, value);
      }
    }

    public bool CameraGoesFromDailyBonusToIsland
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY, value);
      }
    }

    public bool CameraGoesFromDailyBonusToWheel
    {
      get
      {
        return _bucketAnimator.GetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY);
      }

      private set
      {
        _bucketAnimator.SetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY, value);
      }
    }

    /// <summary>
    /// Raised and cleared by the finish-island sequence events subscribed in Start.
    /// </summary>
    public bool FinishIslandSequencePlays
    {
      get { return _bucketAnimator.GetBool(FINISH_ISLAND_SEQUENCE_PLAYS); }
      private set { _bucketAnimator.SetBool(FINISH_ISLAND_SEQUENCE_PLAYS, value); }
    }

    // Unity life-cycle

    private void Start()
    {
      // Subscribes to the tutorial, menu and finish-island events here; camera and
      // bucket-animation events wait until the avatar is placed.
      _isPirateAvatarCreated = false;
      SubscribeOnGameTutorialEvents();
      SubscribeOnMainMenuEvents();
      SubscribeOnFinishIslandSequenceEvents();
    }

    private void OnDestroy()
    {
      // Unsubscribes from the camera and bucket-animation events too, even when the bucket was
      // never created.
      UnsubscribeFromMainCameraEvents();
      UnsubscribeFromGameTutorialEvents();
      UnsubscribeFromMainMenuEvents();
      UnsubscribeFromPlayerBucketAnimationEvents();
      UnsubscribeFromFinishIslandSequenceEvents();
    }

    // Class specific methods

    private void SetInitialAnimationParameterStates()
    {
      // Seeds the look-on flags from the transition manager's current state, since transitions
      // that ended before subscription were never seen.
      CameraLooksOnTheWheel = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
                              TransitionManager.TransitionState.Wheel;
      CameraLooksOnTheIsland = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
                               TransitionManager.TransitionState.MyIslandView;
    }

    private void SubscribeOnFinishIslandSequenceEvents()
    {
      // Removing before adding keeps the handler from being attached twice if this runs again.
      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted -= OnFinishIslandSequenceStarted;
      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted += OnFinishIslandSequenceStarted;

      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd += OnFinishIslandSequenceEnd;
    }

    private void UnsubscribeFromFinishIslandSequenceEvents()
    {
      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted -= OnFinishIslandSequenceStarted;
      JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
    }

    private void OnFinishIslandSequenceStarted()
    {
      FinishIslandSequencePlays = true;
    }

    private void OnFinishIslandSequenceEnd()
    {
      FinishIslandSequencePlays = false;
    }

    private void OnMyPiratesMenuPageBeginClose()
    {
      // Nothing to swap before the first avatar has been placed.
      if (!_isPirateAvatarCreated)
      {
        return;
      }
      // Reopening and closing the page without picking a different avatar leaves the bucket as it
      // is.
      if (JellyServiceLocator.MainMenuInterface.SelectedAvatarId.Equals(_playerAvatarIdBeforeMenuOpened))
      {
        return;
      }

      _pirateAvatarShouldBeChanged = true;
      _playerAvatarIdShouldBeSet = JellyServiceLocator.MainMenuInterface.SelectedAvatarId;
      // Clearing readiness first lets UpdateAvatarInTheBucket go ahead once the side menu reports
      // Closed.
      IsAvatarReady = false;
      PutBucketOutOfScreen();

    }

    private void UpdateAvatarInTheBucket()
    {
      if (_pirateAvatarShouldBeChanged && !IsAvatarReady)
      {
        ChangeCurrentPlayerAvatar();
      }
    }

    private void SubscribeOnMainMenuEvents()
    {
      JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
      JellyServiceLocator.MainMenuInterface.SideMenuStateChanged += OnSideMenuStateChanged;
      JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose -= OnMyPiratesMenuPageBeginClose;
      JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose += OnMyPiratesMenuPageBeginClose;
    }

    private void OnSideMenuStateChanged(MainMenuState state)
    {
      switch (state)
      {
        case MainMenuState.Closed:
          {
            // Closing the side menu without a pending change does nothing; with one, the swap
            // starts and the selected id becomes the new baseline for the next menu visit.
            if (_pirateAvatarShouldBeChanged)
            {
              UpdateAvatarInTheBucket();
              _playerAvatarIdBeforeMenuOpened = JellyServiceLocator.MainMenuInterface.SelectedAvatarId;
            }
          }
          break;
      }
    }

    private void UnsubscribeFromMainMenuEvents()
    {
      JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
      JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose -= OnMyPiratesMenuPageBeginClose;
    }

    private void SubscribeOnGameTutorialEvents()
    {
      JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
      JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
    }

    private void UnsubscribeFromGameTutorialEvents()
    {
      JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
    }

    private void SubscribeOnMainCameraEvents()
    {
      JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
      JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;
      JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
      JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;
    }

    private void UnsubscribeFromMainCameraEvents()
    {
      JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
      JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
    }

    private void SubscribeOnPlayerBucketAnimationEvents()
    {
      JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen -= OnPlayerBucketOutOfScreen;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen += OnPlayerBucketOutOfScreen;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland -= OnPlayerBucketNearTheIsland;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland += OnPlayerBucketNearTheIsland;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel -= OnPlayerBucketNearTheWheel;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel += OnPlayerBucketNearTheWheel;
    }

    private void UnsubscribeFromPlayerBucketAnimationEvents()
    {
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland -= OnPlayerBucketNearTheIsland;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen -= OnPlayerBucketOutOfScreen;
      JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel -= OnPlayerBucketNearTheWheel;
    }

    /// <summary>
    /// Parented to this controller and left inactive, so nothing shows until the character prefab
    /// has been placed.
    /// </summary>
    private PlayerPirateCharacterBucketController CreateBucket()
    {
      _bucketGameObject = Instantiate(_characterBucketPrefab,
        _bucketInstantiatePosition.position,
        Quaternion.identity);
      _bucketGameObject.transform.SetParent(gameObject.transform);
      _bucketGameObject.SetActive(false);
      return _bucketGameObject.GetComponent<PlayerPirateCharacterBucketController>();
    }

    private void CreateAndPlacePirateAvatarBucket()
    {
      // With no current avatar no bucket is made, and the next qualifying tutorial event tries
      // again because _isPirateAvatarCreated stays false.
      if (Inventory.CurrentPlayerAvatar != null)
      {
        _characterInBucketController = CreateBucket();
        _bucketAnimator = _characterInBucketController.GetAnimator();
        PlacePirateAvatarCharacterIntoBucket(Inventory.CurrentPlayerAvatar);
      }
    }

    private void PlacePirateAvatarCharacterIntoBucket(PirateAvatar avatar)
    {
      // Runs in the callback order: position, show, mark created, record the baseline id,
      // subscribe, then set the Animator flags that need the bucket ready.
      avatar.GetCharacterPrefabRef((callResult, characterPrefabRef) =>
      {
        _characterInBucketController.SetPirateAvatarCharacter(avatar.Id, characterPrefabRef);
        PutBucketNearTheWheelInstantly();
        _bucketGameObject.SetActive(true);
        _isPirateAvatarCreated = true;
        _playerAvatarIdBeforeMenuOpened = avatar.Id;
        SubscribeOnMainCameraEvents();
        SubscribeOnPlayerBucketAnimationEvents();
        IsAvatarReady = true;
        SetInitialAnimationParameterStates();
      });
    }

    public void PutBucketNearTheWheelInstantly()
    {
      // Uses this controller's own transform, so this object marks where the bucket rests near the
      // wheel.
      _characterInBucketController.InstantlyPutAtPosition(transform.position, transform.rotation);
    }

    private void PutBucketOutOfScreen()
    {
      _characterInBucketController.PlayAnimationByTrigger(PUT_OUT_OF_SCREEN_TRIGGER_NAME);
    }

    private void OnPlayerBucketNearTheWheel()
    {
      IsBucketNearTheWheel = true;
      IsBucketNearTheIsland = false;
      IsBucketOutOfScreen = false;
    }

    private void OnPlayerBucketNearTheIsland()
    {
      IsBucketNearTheIsland = true;
      IsBucketOutOfScreen = false;
      IsBucketNearTheWheel = false;
    }

    private void OnPlayerBucketOutOfScreen()
    {
      IsBucketOutOfScreen = true;
      IsBucketNearTheWheel = false;
      IsBucketNearTheIsland = false;
    }

    /// <summary>
    /// Clears the pending flag at once so any later menu change can raise it again while this swap
    /// is still running; the target id is copied so callbacks still know which avatar this call
    /// asked for.
    /// </summary>
    private void ChangeCurrentPlayerAvatar()
    {
      _pirateAvatarShouldBeChanged = false;
      string avatarId = _playerAvatarIdShouldBeSet;
      Inventory.SetCurrentPlayerAvatar(
        _playerAvatarIdShouldBeSet,
        true,
        false,
        false,
        result =>
        {
          // An empty target id means the swap was overtaken; the inventory's current avatar
          // becomes the target and the swap restarts with it.
          if (string.IsNullOrEmpty(_playerAvatarIdShouldBeSet))
          {
            // This means that avatar is changing too slowly, that another avatar was selected, before the first was fully changed. So we should force the newest one
            _playerAvatarIdShouldBeSet = Inventory.CurrentPlayerAvatar.Id;
            ChangeCurrentPlayerAvatar();
            return;
          }
          var avatarToBeenSet = Inventory[avatarId];
          avatarToBeenSet.GetCharacterPrefabRef((callResult, characterPrefabRef) =>
          {
            // A failed lookup or missing prefab marks the avatar ready, and the character is still
            // set with whatever reference came back.
            if (callResult != PirateAvatarsInventoryCallResultType.Ok || characterPrefabRef == null)
            {
              IsAvatarReady = true;
            }
            _characterInBucketController.SetPirateAvatarCharacter(avatarId, characterPrefabRef);
            // If another different avatar was requested while this one loaded, swap again; for
            // example A is loading, B is flagged, so A's callback starts the swap to B instead of
            // finishing.
            if (_pirateAvatarShouldBeChanged && !avatarToBeenSet.Id.Equals(_playerAvatarIdShouldBeSet))
            {
              ChangeCurrentPlayerAvatar();
            }
            else
            {
              IsAvatarReady = true;
            }
          });
        });
    }

    private void OnCameraTransitionStart(TransitionManager.TransitionState from, TransitionManager.TransitionState to)
    {
      IsCameraDuringTransition = true;
      // Example: from Wheel to MyIslandView makes CameraGoesFromWheelToIsland true and the other
      // three false; from SlotMachine to Wheel sets only CameraGoesFromDailyBonusToWheel.
      CameraGoesFromIslandToWheel = from == TransitionManager.TransitionState.MyIslandView
                                    && to == TransitionManager.TransitionState.Wheel;
      CameraGoesFromWheelToIsland = from == TransitionManager.TransitionState.Wheel
                                    && to == TransitionManager.TransitionState.MyIslandView;
      CameraGoesFromDailyBonusToIsland = from == TransitionManager.TransitionState.SlotMachine
                                         && to == TransitionManager.TransitionState.MyIslandView;
      CameraGoesFromDailyBonusToWheel = from == TransitionManager.TransitionState.SlotMachine
                                        && to == TransitionManager.TransitionState.Wheel;
    }

    private void OnCameraTransitionEnd(TransitionManager.TransitionState endState)
    {
      // Every direction flag is cleared and the look-on flags are set from the end state, so the
      // Animator sees a resting camera.
      IsCameraDuringTransition = false;
      CameraLooksOnTheIsland = endState == TransitionManager.TransitionState.MyIslandView;
      CameraLooksOnTheWheel = endState == TransitionManager.TransitionState.Wheel;
      CameraGoesFromIslandToWheel = false;
      CameraGoesFromWheelToIsland = false;
      CameraGoesFromDailyBonusToIsland = false;
      CameraGoesFromDailyBonusToWheel = false;
    }

    private void OnTutorialStateChanged(TutorialManager.TutorialState oldState,
                                        TutorialManager.TutorialState newState)
    {
      // Once the avatar is placed, tutorial progress no longer affects the bucket.
      if (_isPirateAvatarCreated)
      {
        return;
      }
      switch (newState)
      {
        // Early tutorial states leave the bucket unspawned; every other state, including any added
        // later to the enum, creates it.
        case TutorialManager.TutorialState.NotInitialized:
        case TutorialManager.TutorialState.OpenMyPiratesMenu:
        case TutorialManager.TutorialState.WaitForAvatarInitialization:
        case TutorialManager.TutorialState.GotDailyBonus:
        case TutorialManager.TutorialState.GotMythPiece:
        case TutorialManager.TutorialState.QuestionMarkPopup:
          {
          }
          break;
        default:
          {
            CreateAndPlacePirateAvatarBucket();
          }
          break;
      }
    }
  }
}
