/*
 * Holds an item's normal sprite and its damaged sprite variant.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public tk2dSprite Sprite;
    public tk2dSprite DamagedSprite;
}
