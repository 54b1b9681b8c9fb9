/*
 * Shows one friend in a virtualized list for sending a shield: the name, a profile picture and a
 * selected or unselected look. Refresh moves event subscriptions from the previous friend to the
 * new one, then applies selection state, picture and name. Changes to the selection reach the view
 * through the friend's Selected and Deselected events, so it updates no matter where the change
 * starts. Views are reused for different friends, so every image callback and event handler first
 * checks that its friend still matches Data.
 */
namespace PirateKings.GUI.SendShield
{
  using Assets.Scripts.GUI.VirtualItemList;
  using UnityEngine;
  using UnityEngine.UI;
  using Utils;

  public class SendShieldFriendItemView : VirtualListItemView<ShieldGiftFriend>
  {
    [SerializeField]
    private Image _friendProfileRawImage;
    [SerializeField]
    private Color _unselectedColor;
    [SerializeField]
    private Color _selectedColor;
    [SerializeField]
    private Image _itemBackgroundImage;
    [SerializeField]
    private Text _friendNameText;
    [SerializeField]
    private GameObject _inactiveShieldObject;
    [SerializeField]
    private GameObject _activeShieldObject;
    [SerializeField]
    private ParticleSystem _friendSelectedParticles;
    [SerializeField]
    private Animator _shieldShakeAnimator;
    [SerializeField]
    private Animator _starsEffectAnimator;

    private const string PLAY_BUMP_ANIMATION_TRIGGER = "play_bump_animation";
    private const string PLAY_STARS_EFFECT_ANIMATION_TRIGGER = "play_stars_effect";

    public override void Refresh(ShieldGiftFriend data)
    {
      // The same instance is already wired up and drawn, so nothing is redone. Otherwise the old
      // friend is unsubscribed first so that its events stop reaching this reused view.
      if (Data == data)
      {
        return;
      }

      UnsubscribeFromPreviousData();
      base.Refresh(data);
      SubscribeToFriendEvents(data);
      SetListItemState(data);
    }

    private void SetProfileImage(ShieldGiftFriend friend)
    {
      // Cleared first so a reused view does not show the previous friend's picture while the new
      // one loads.
      _friendProfileRawImage.sprite = null;
      // Friends with no Facebook id fall back to the in-game avatar.
      if (friend.FBID == null)
      {
        SetPlayerAvatar(friend.PirateAvaterId);
      }
      else
      {
        ProfileImageHelper.GetFacebookProfileImage(friend.FBID, (sprite, scopeId) =>
        {
          // The load is asynchronous. If the view has been rebound to another friend in the
          // meantime, the late image is dropped.
          if (Data == friend)
          {
            OnFacebookImageReceived(sprite, scopeId);
          }
        });
      }
    }

    private void SetPlayerAvatar(string pirateAvatarId)
    {
      // The friend is captured now so the callback can tell whether the view still shows it.
      var friend = Data;
      ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite =>
      {
        if (Data == friend)
        {
          _friendProfileRawImage.sprite = sprite;
        }
      });
    }

    private void OnFacebookImageReceived(Sprite sprite, string scopeId)
    {
      _friendProfileRawImage.sprite = sprite;
    }

    private void UnsubscribeFromPreviousData()
    {
      if (Data != null)
      {
        Data.Selected -= MarkSelected;
        Data.Deselected -= MarkUnselected;
      }
    }

    private void SubscribeToFriendEvents(ShieldGiftFriend friend)
    {
      // Removing the handler before adding it keeps each one attached at most once, even if this
      // friend was already subscribed.
      friend.Selected -= MarkSelected;
      friend.Selected += MarkSelected;
      friend.Deselected -= MarkUnselected;
      friend.Deselected += MarkUnselected;
    }

    private void SetListItemState(ShieldGiftFriend friend)
    {
      if (friend.IsSelected)
      {
        MarkSelected(friend);
      }
      else
      {
        MarkUnselected(friend);
      }

      SetProfileImage(friend);
      _friendNameText.text = Localization.FixRightToLeft(friend.FriendName);
    }

    public void OnItemClicked()
    {
      // TrySelect can refuse, and the bump and stars animations play only when it returns true.
      var selected = Data.TrySelect();
      if (selected)
      {
        _shieldShakeAnimator.SetTrigger(PLAY_BUMP_ANIMATION_TRIGGER);
        _starsEffectAnimator.SetTrigger(PLAY_STARS_EFFECT_ANIMATION_TRIGGER);
      }
    }

    private void MarkSelected(ShieldGiftFriend friend)
    {
      // Events from a friend that this view no longer shows are ignored.
      if (Data != friend)
      {
        return;
      }

      _itemBackgroundImage.color = _selectedColor;
      _inactiveShieldObject.SetActive(false);
      _activeShieldObject.SetActive(true);
    }

    private void MarkUnselected(ShieldGiftFriend friend)
    {
      if (Data != friend)
      {
        return;
      }

      _itemBackgroundImage.color = _unselectedColor;
      _inactiveShieldObject.SetActive(true);
      _activeShieldObject.SetActive(false);
    }
  }
}
