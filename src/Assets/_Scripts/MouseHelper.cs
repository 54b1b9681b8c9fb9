/*
 * Casts rays from a camera through a screen point, usually the mouse position, into the physics
 * scene and reports either the hit object or the hit point. Overloads that take no camera fall
 * back to Camera.main. The point lookup that takes no out parameter keeps a one-entry cache in the
 * static fields, so repeated calls in the same frame with the same camera and mask skip the
 * raycast.
 */
using UnityEngine;

public static class MouseHelper
{
    /// <summary>
    /// Cache key and value for the point lookup: the frame number, camera and mask of the last
    /// successful hit, and that hit's world point.
    /// </summary>
    private static int _lastFrame;
    private static Vector3 _lastRaycast;
    private static Camera _lastCamera;
    private static int _lastMask;

    public static Vector3 GetMouseRaycastPoint(int specificMask, out GameObject collidedObject, bool getWorldPoint = true)
    {
        return GetMouseRaycastPoint(specificMask, out collidedObject, Camera.main, getWorldPoint);
    }

    /// <summary>
    /// This overload is not cached. On a miss the out object is null and Vector3.zero is returned;
    /// on a hit the point is in world space, or in the local space of the hit transform when
    /// getWorldPoint is false.
    /// </summary>
    public static Vector3 GetMouseRaycastPoint(int specificMask, out GameObject collidedObject, Camera camera, bool getWorldPoint = true)
    {
        collidedObject = null;

        RaycastHit hit;
        if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition),
            out hit, Mathf.Infinity, specificMask))
        {
            return Vector3.zero;
        }

        collidedObject = hit.collider.gameObject;
        return getWorldPoint ? hit.point : hit.transform.InverseTransformPoint(hit.point);
    }

    public static GameObject GetMouseRaycastHitGameObject(int specificMask = -1)
    {
        return GetRaycastHitGameObject(Input.mousePosition, specificMask);
    }

    public static GameObject GetMouseRaycastHitGameObject(Camera camera, int specificMask = -1)
    {
        return GetRaycastHitGameObject(Input.mousePosition, camera, specificMask);
    }

    public static GameObject GetRaycastHitGameObject(Vector3 position, int specificMask = -1)
    {
        return GetRaycastHitGameObject(position, Camera.main, specificMask);
    }

    public static GameObject GetRaycastHitGameObject(Vector3 position, Camera camera, int specificMask = -1)
    {
        RaycastHit hitInfo;
        // A mask of -1 selects the Raycast overload without a mask, which uses Unity's default
        // raycast layers.
        if (specificMask == -1)
        {
            return !Physics.Raycast(camera.ScreenPointToRay(position), out hitInfo, Mathf.Infinity) ? null : hitInfo.collider.gameObject;
        }

        return !Physics.Raycast(camera.ScreenPointToRay(position), out hitInfo, Mathf.Infinity, specificMask) ? null : hitInfo.collider.gameObject;
    }

    public static Vector3 GetMouseRaycastPoint(int specificMask = -1)
    {
        return GetMouseRaycastPoint(Camera.main, specificMask);
    }

    public static Vector3 GetMouseRaycastPoint(Camera camera, int specificMask = -1)
    {
        // A repeat call in the same frame returns the stored point even if the mouse has moved
        // since. Only hits are stored, so after a miss each call casts again.
        if (_lastFrame == Time.frameCount && _lastCamera == camera && _lastMask == specificMask)
        {
            return _lastRaycast;
        }

        RaycastHit hit;
        if (specificMask == -1)
        {
            if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition),
                out hit, Mathf.Infinity))
                return Vector3.zero;
        }
        else
        {
            if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition),
                out hit, Mathf.Infinity, specificMask))
                return Vector3.zero;
        }
        _lastFrame = Time.frameCount;
        _lastCamera = camera;
        _lastMask = specificMask;
        _lastRaycast = hit.point;
        return hit.point;
    }
}
