/*
 * Picks the Animator's controller once, in Awake, from two inspector-assigned assets. Web and
 * desktop builds get the web controller, and every other platform gets the mobile one.
 */
using PirateKings.Managers.Helpers;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
  [RequireComponent(typeof(Animator))]
  public class PlayerCharacterWebMobileAnimatorSwitcher : MonoBehaviour
  {
    private Animator _animator;
    [SerializeField]
    private RuntimeAnimatorController _webAnimationController;
    [SerializeField]
    private RuntimeAnimatorController _mobileAnimationController;

    // Unity life-cycle

    private void Awake()
    {
      _animator = GetComponent<Animator>();
      SetProperController();
    }

    // Class specific methods

    private void SetProperController()
    {
      // Desktop shares the web controller, and any platform matching neither check falls through
      // to the mobile branch.
      if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
      {
        _animator.runtimeAnimatorController = _webAnimationController;
      }
      else
      {
        _animator.runtimeAnimatorController = _mobileAnimationController;
      }
    }
  }
}
