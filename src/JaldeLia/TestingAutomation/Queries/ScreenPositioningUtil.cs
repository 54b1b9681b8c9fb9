using UnityEngine;

namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    /// Finds where a game object stands on the screen.
    /// </summary>
    public static class ScreenPositioningUtil
    {
        public static Vector3? FindScreenPosition(GameObject gameObject)
        {
            var position = gameObject.transform.position;
            var canvas = gameObject.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                return position;
            }

            var camera = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            if (camera == null)
            {
                return null;
            }

            return camera.WorldToScreenPoint(position);
        }
    }
}
