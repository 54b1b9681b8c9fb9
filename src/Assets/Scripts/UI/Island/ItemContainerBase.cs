/*
 * Holds a container's sprite and item type, and builds sprite names from an item type, a level and
 * a damaged flag.
 */
using System;
using UnityEngine;

public class ItemContainerBase : MonoBehaviour
{
    public tk2dSprite Sprite;

    public IslandItemType ItemType;

    public enum ItemState
    {
        Intact,
        Damaged,
        Destroyed,
        Empty
    }

    /// <summary>
    /// Ships at level 3, damaged, gives "s-3-d"; Nature at level 1, intact, gives "n-1". Any type
    /// not listed throws ArgumentOutOfRangeException.
    /// </summary>
    public static string GetItemName(IslandItemType type, int level, bool isDamaged)
    {
        string result;

        switch (type)
        {
            case IslandItemType.Artifacts:
                result = "ar";
                break;
            case IslandItemType.Nature:
                result = "n";
                break;
            case IslandItemType.Ships:
                result = "s";
                break;
            case IslandItemType.Building:
                result = "b";
                break;
            case IslandItemType.Animals:
                result = "a";
                break;
            default:
                throw new ArgumentOutOfRangeException("type");
        }

        result = string.Format("{0}-{1}{2}", result, level, isDamaged ? "-d" : string.Empty);

        return result;
    }
}
