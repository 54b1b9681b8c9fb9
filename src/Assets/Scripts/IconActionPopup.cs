/*
 * An action popup that turns on one of three icon objects, chosen by an enum value.
 */
using System;
using UnityEngine;

public class IconActionPopup : AbstractActionPopup
{
    [SerializeField] private GameObject _skullIcon;
    [SerializeField] private GameObject _cannonIcon;
    [SerializeField] private GameObject _shieldIcon;

    public enum ActionPopupIconType
    {
        Cannon,
        Skull,
        Shiled
    }

    /// <summary>
    /// This only activates the chosen icon; it does not hide the other two. A value outside the
    /// three members, such as a cast integer, throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetIcon(ActionPopupIconType iconType)
    {
        switch (iconType)
        {
            case ActionPopupIconType.Cannon:
                _cannonIcon.SetActive(true);
                break;
            case ActionPopupIconType.Skull:
                _skullIcon.SetActive(true);
                break;
            case ActionPopupIconType.Shiled:
                _shieldIcon.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException("iconType", iconType, null);
        }
    }
}
