/*
 * Holds one tk2d sprite reference for other components to reach.
 */
using UnityEngine;

public class SpriteContainer : MonoBehaviour
{
    #region Members

    public tk2dSprite Sprite;

    #endregion
}
