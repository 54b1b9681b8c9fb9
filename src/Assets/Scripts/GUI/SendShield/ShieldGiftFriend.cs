/*
 * Wraps a friend record for the shield gift list and exposes its fields, a name filter and a
 * selection flag. TrySelect and Deselect change the flag only on a real transition and then raise
 * Selected or Deselected, so repeated calls fire no duplicate events. Default ordering through
 * CompareTo uses SecretKey case-insensitively, while the nested comparer orders by name.
 */
namespace PirateKings.GUI.SendShield
{
  using System;
  using System.Collections.Generic;
  using MideRel.Extensions;
  using PirateKings.Framework.Filters;

  public class ShieldGiftFriend : IFilterable, IComparable<ShieldGiftFriend>
  {
    private readonly SimplePlayer _friendData;
    private bool _isIsSelected;

    public ShieldGiftFriend(SimplePlayer friendData)
    {
      _friendData = friendData;
    }

    public event Action<ShieldGiftFriend> Selected;

    public event Action<ShieldGiftFriend> Deselected;

    public bool IsSelected
    {
      get { return _isIsSelected; }
    }

    public string FriendName
    {
      get { return _friendData.Name; }
    }

    public string SecretKey
    {
      get { return _friendData.SecretKey; }
    }

    public string FBID
    {
      // An FBID of 0 is reported as null rather than as the string "0".
      get { return _friendData.FBID == 0 ? null : _friendData.FBID.ToString(); }
    }

    public string PirateAvaterId
    {
      get { return _friendData.PirateAvatar; }
    }

    public int CompareTo(ShieldGiftFriend right)
    {
      return string.Compare(SecretKey, right.SecretKey, StringComparison.OrdinalIgnoreCase);
    }

    public bool TrySelect()
    {
      // The false result tells the caller the friend was already selected and no event fired.
      if (_isIsSelected)
      {
        return false;
      }

      _isIsSelected = true;
      Selected.SafeInvoke(this);
      return true;
    }

    public void Deselect()
    {
      if (!_isIsSelected)
      {
        return;
      }

      _isIsSelected = false;
      Deselected.SafeInvoke(this);
    }

    public bool IncludedInFilter(string filter)
    {
      // This is a case-insensitive substring match on the name, and an empty filter matches every
      // friend.
      return _friendData.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    public class ShieldGiftFriendComparer : IComparer<ShieldGiftFriend>
    {
      public int Compare(ShieldGiftFriend left, ShieldGiftFriend right)
      {
        // Nulls sort after every non-null friend; when left is null the result is 1 whatever right
        // is.
        if (left == null)
        {
          return 1;
        }

        if (right == null)
        {
          return -1;
        }

        return string.Compare(left.FriendName, right.FriendName, StringComparison.OrdinalIgnoreCase);
      }
    }
  }
}
