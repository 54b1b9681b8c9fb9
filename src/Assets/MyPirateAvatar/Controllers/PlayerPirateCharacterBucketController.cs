/*
 * Holds the currently displayed pirate avatar model. SetPirateAvatarCharacter swaps in a new
 * prefab instance unless the same id is already shown. The new instance takes the appearance
 * transform's pose and scale and sits under the bucket parent. The class also exposes the
 * serialized animator for triggers and can reposition the whole holder.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
  public class PlayerPirateCharacterBucketController : MonoBehaviour
  {
    [SerializeField]
    private Transform _avatarCharacterAppearanceTransform;
    [SerializeField]
    private Transform _avatarCharacterBucketParent;
    [SerializeField]
    private Animator _animationControler;

    private string _currentlyDisplayedAvatarId;
    private GameObject _currentlyDisplayedAvatarInstance;

    // Class specific methods

    public Animator GetAnimator()
    {
      return _animationControler;
    }

    public void InstantlyPutAtPosition(Vector3 position, Quaternion rotation)
    {
      gameObject.transform.position = position;
      gameObject.transform.rotation = rotation;
    }

    public void SetPirateAvatarCharacter(string avatarId, Object avatarPrefab)
    {
      // An equal id skips rebuilding the same model; before the first call the stored id is null,
      // so that call always proceeds.
      if (_currentlyDisplayedAvatarId != null && _currentlyDisplayedAvatarId.Equals(avatarId))
      {
        return;
      }
      if (_currentlyDisplayedAvatarInstance != null)
      {
        // Unity destroys objects at the end of the frame, so the old model and the new one coexist
        // until then.
        Destroy(_currentlyDisplayedAvatarInstance);
        _currentlyDisplayedAvatarInstance = null;
      }
      _currentlyDisplayedAvatarId = avatarId;
      InstantiatePirateAvatar(avatarPrefab);
    }

    private void InstantiatePirateAvatar(Object avatarPrefab)
    {
      // The cast throws if the prefab passed in is not a GameObject.
      _currentlyDisplayedAvatarInstance = (GameObject)Instantiate(avatarPrefab,
        _avatarCharacterAppearanceTransform.position,
        _avatarCharacterAppearanceTransform.rotation);
      // SetParent keeps the world pose set by Instantiate, and the scale is copied afterwards, so
      // it is applied relative to the new parent.
      _currentlyDisplayedAvatarInstance.gameObject.transform.SetParent(_avatarCharacterBucketParent.transform);
      _currentlyDisplayedAvatarInstance.transform.localScale = _avatarCharacterAppearanceTransform.transform.localScale;
    }

    public void PlayAnimationByTrigger(string triggerName)
    {
      _animationControler.SetTrigger(triggerName);
    }
  }
}
