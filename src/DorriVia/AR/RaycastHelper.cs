/*
 * Raycast wrappers for touch handling: they find the object under a screen point, optionally
 * filtered by layer and tag, or the world point under a viewport point.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public static class RaycastHelper
    {
        /// <summary>
        /// An empty objectTag accepts any collider; otherwise the first hit must carry that tag,
        /// and a hit with another tag returns null rather than searching further.
        /// </summary>
        public static GameObject GetTouchedObject(Vector2 touchPosition, Camera currentCamera, float rayDistance = 1000f, string objectTag = "")
        {
            Ray touch = currentCamera.ScreenPointToRay(touchPosition);
            RaycastHit hitObject;

            if (Physics.Raycast(touch, out hitObject, rayDistance))
            {
                if (hitObject.collider != null)
                {
                    if (objectTag.Equals(string.Empty))
                    {
                        return hitObject.collider.gameObject;
                    }
                    else if (hitObject.collider.CompareTag(objectTag))
                    {
                        return hitObject.collider.gameObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, but only colliders in mask are tested.
        /// </summary>
        public static GameObject GetTouchedObject(Vector2 touchPosition, LayerMask mask, Camera currentCamera, float rayDistance = 1000f, string objectTag = "")
        {
            Ray touch = currentCamera.ScreenPointToRay(touchPosition);
            RaycastHit hitObject;

            if (Physics.Raycast(touch, out hitObject, rayDistance, mask))
            {
                if (hitObject.collider != null)
                {
                    if (objectTag.Equals(string.Empty))
                    {
                        return hitObject.collider.gameObject;
                    }
                    else if (hitObject.collider.CompareTag(objectTag))
                    {
                        return hitObject.collider.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Viewport coordinates run from 0 to 1, so (0.5, 0.5) is the view centre. On a miss,
        /// success is false and Vector3.zero is returned, so callers must check success.
        /// </summary>
        public static Vector3 GetPointOnObject(Vector2 viewportPosition, out bool success, LayerMask layermask, Camera currentCamera, float distance = Mathf.Infinity)
        {
            Ray touch = currentCamera.ViewportPointToRay(viewportPosition);
            RaycastHit hitObject;

            Physics.Raycast(touch, out hitObject, distance, layermask);

            // A hit is recognised by its collider, which is left null when the cast misses.
            if (hitObject.collider != null)
            {
                success = true;
                return hitObject.point;
            }

            success = false;

            return Vector3.zero;
        }
    }
}
