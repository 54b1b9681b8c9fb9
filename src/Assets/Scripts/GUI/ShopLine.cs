/*
 * Sets a shop row's icon by mapping the island item type to a keyword and inserting it into the
 * format pattern. For example, Ships with the default pattern gives islandshop_icon_ship.
 */
using System;

public class ShopLine : UnityEngine.MonoBehaviour
{
  public tk2dSprite Icon;
  public string UnformattedIconSpriteName = "islandshop_icon_{0}";

  public void SetIcon(IslandItemType type)
  {
    string itemType;
    switch (type)
    {
      case IslandItemType.Artifacts:
        itemType = "artifact";
        break;
      case IslandItemType.Nature:
        itemType = "nature";
        break;
      case IslandItemType.Ships:
        itemType = "ship";
        break;
      case IslandItemType.Building:
        itemType = "building";
        break;
      case IslandItemType.Animals:
        itemType = "animal";
        break;
      default:
        // Any unlisted type throws before the sprite is touched.
        throw new ArgumentOutOfRangeException("type");
    }

    Icon.SetSprite(string.Format(UnformattedIconSpriteName, itemType));
  }
}
