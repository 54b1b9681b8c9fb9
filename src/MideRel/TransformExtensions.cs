using UnityEngine;

namespace MideRel
{
    public static class TransformExtensions
    {
        public static void SetPositionX(this Transform transform, float x)
        {
            Vector3 position = transform.localPosition;
            position.x = x;
            transform.localPosition = position;
        }

        public static void SetPositionY(this Transform transform, float y)
        {
            Vector3 position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        public static void SetPositionZ(this Transform transform, float z)
        {
            Vector3 position = transform.localPosition;
            position.z = z;
            transform.localPosition = position;
        }
    }
}
