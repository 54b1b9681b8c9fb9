using UnityEngine;

namespace MideRel.Extensions
{
    public static class SpriteExtensions
    {
        public static Vector2 NormalizedPivot(this Sprite sprite)
        {
            return new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
        }
    }
}
