/*
 * Runs the tutorial step where the player taps the pirate character to open the islands map. When
 * the gameplay event bus raises the tutorial start, it puts the sibling click controller into
 * tutorial mode and locks input to UGUI with this object as modal. It also hides competing menus
 * and buttons, then repeats a hand-click hint at the character's screen position. When the island
 * map reports it opened, it restores the wheel button and advances the completed-islands tutorial.
 * It then releases the input lock and modal and destroys this component.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Input;
using PirateKings.GUI.Side_Menus;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    using Wheel = global::Wheel;
  [RequireComponent(typeof(PirateCharacterClickOpenMyIslandsController))]
  public class PirateCharacterMyIslandsTutorialController : MonoBehaviour
  {
    private const int ANIMATION_REPEAT_TIME = 3;

    private PirateCharacterClickOpenMyIslandsController _clickController;
    private InputLockObject _lockObject;

    // Unity life-cycle

    private void Awake()
    {
      _clickController = GetComponent<PirateCharacterClickOpenMyIslandsController>();
    }

    private void Start()
    {
      SubscribeOnTutorialEvents();
    }

    private void OnDestroy()
    {
      UnsubscribeFromTutorialEvents();
    }

    // Class specific methods

    private void SubscribeOnTutorialEvents()
    {
      // Removing before adding leaves exactly one subscription even if this runs more than once.
      JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandsTutorialStart;
      JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart += OnMyIslandsTutorialStart;
    }

    private void UnsubscribeFromTutorialEvents()
    {
      JellyServiceLocator.GameplayEventBus.MyIslandsTutorialStart -= OnMyIslandsTutorialStart;
    }

    // EventBus processing

    private void OnMyIslandsTutorialStart()
    {
      _clickController.TurnOnOpenMyIslandsTutorialMode();
      JellyServiceLocator.InputManager.SetModal(new[] {gameObject});
      // The returned lock is kept because OnMyIslandsPopupOpened must pass this same object back
      // to release the lock.
      _lockObject = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "Lock input on MyIslandTutorial button", true));
      JellyServiceLocator.InputManager.SetModal(true, new[] {gameObject});

      JellyServiceLocator.MainMenuInterface.HideSideMenuTab(true, SideMenuType.All);
      JellySingletonHolder<TopRightMenu, TopRightMenu>.Instance.SetBuyButtonActive(false);
      JellySingletonHolder<IWheel, Wheel>.Instance.HideButton();
      JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
      JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.IslandMap.CloseButtonRibbon.gameObject.SetActive(false);

      // Remove-then-add stops a repeated tutorial start from attaching the handler twice, which
      // would run the completion steps twice.
      JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.IslandMap.OnMapOpened -= OnMyIslandsPopupOpened;
      JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.IslandMap.OnMapOpened += OnMyIslandsPopupOpened;

      // The hint keeps repeating until StopPlayingAnimation cancels it using the same method
      // reference.
      this.InvokeMethodRepeating(RepeatedlyPlayAnimation, 0f, ANIMATION_REPEAT_TIME);
    }

    public void StopPlayingAnimation()
    {
      _clickController.TurnOffOpenMyIslandsTutorialMode();
      this.CancelMethodRepeating(RepeatedlyPlayAnimation);
      TutorialAssets.Instance.StopButtonClickAnimationNoFadeInFadeOut();
    }

    // Internals

    private void RepeatedlyPlayAnimation()
    {
      // The screen position is recomputed on each repeat from the current world position, so the
      // hand follows the character.
      Vector3 screenPosition = CameraManager.WorldPointToGUIPoint(gameObject.transform.position);
      TutorialAssets.Instance.PlayHandClickAnimationAtPosition(TutorialAssets.HandAnimations.ClickToOpenMap, screenPosition, false);
    }

    private void OnMyIslandsPopupOpened()
    {
      JellySingletonHolder<IWheel, Wheel>.Instance.ShowButton();
      // Unsubscribing here keeps later map openings from re-running the tutorial completion.
      JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.IslandMap.OnMapOpened -= OnMyIslandsPopupOpened;
      JellySingletonHolder<CompletedIslandsTutorial, CompletedIslandsTutorial>.Instance.ChangeState(CompletedIslandsTutorial.TutorialStates.MapOpened);

      JellyServiceLocator.InputManager.UnlockInput(_lockObject);
      JellyServiceLocator.InputManager.ClearModal();
      JellyServiceLocator.AndroidInput.Disable();
      // Only this component is destroyed, not the game object; its OnDestroy then drops the
      // tutorial start subscription.
      Destroy(this);
    }
  }
}
