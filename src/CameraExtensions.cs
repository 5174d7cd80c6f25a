/*
 * Casts a ray from a camera through a screen position and reports where it hits. Each
 * ConvertScreenPointToSceneCoordinate overload except the last forwards to a longer one with a
 * default filled in: no collider means any collider in the physics scene, the distance is 1000,
 * and no coordinate space keeps the point in world space. The Vector3-returning forms drop the hit
 * flag and give Vector3.zero on a miss, so callers that must tell a miss from a hit at the origin
 * should use the bool forms. GetWorldBounds separately measures the camera's visible area.
 */
using UnityEngine;

public static class CameraExtensions 
{
    public static Vector3 ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, null);
    }

    public static Vector3 ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, Collider collider)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, collider, 1000f);
    }

    public static Vector3 ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, Collider collider, float distance)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, collider, distance, null);
    }

    public static Vector3 ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, Collider collider, float distance, Transform coordinateSpace)
    {
        Vector3 point = Vector3.zero;
        cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, collider, distance, coordinateSpace);
        return point;
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, null);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, Collider collider)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, collider, 1000f);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, Collider collider, float distance)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, collider, distance, null);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, Collider collider, float distance, Transform coordinateSpace)
    {
        RaycastHit hitInfo;
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, out hitInfo, collider, distance, coordinateSpace);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, out RaycastHit hitInfo)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, out hitInfo, null);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, out RaycastHit hitInfo, Collider collider)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, out hitInfo, collider, 1000f);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, out RaycastHit hitInfo, Collider collider, float distance)
    {
        return cam.ConvertScreenPointToSceneCoordinate(screenPosition, out point, out hitInfo, collider, distance, null);
    }

    public static bool ConvertScreenPointToSceneCoordinate(this Camera cam, Vector2 screenPosition, out Vector3 point, out RaycastHit hitInfo, Collider collider, float distance, Transform coordinateSpace)
    {
        Ray ray = cam.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0));
        bool wasHit = false;

        // Unity's bool conversion is false for both null and destroyed colliders, so either case
        // falls back to the scene-wide raycast.
        if (collider)
        {
            // Tests only this collider, so other colliders in front of it do not block the hit.
            wasHit = collider.Raycast(ray, out hitInfo, distance);
        }
        else
        {
            wasHit = Physics.Raycast(ray, out hitInfo, distance);
        }

        // An out parameter must be set on every path, so a miss leaves the point at zero.
        point = Vector3.zero;
        if (wasHit)
        {
            point = hitInfo.point;
            if (coordinateSpace)
            {
                // Converts to the local space of coordinateSpace: a hit at world (5,0,0) with an
                // unrotated, unscaled space at (2,0,0) gives (3,0,0).
                point = coordinateSpace.InverseTransformPoint(point);
            }
        }

        return wasHit;
    }

    public static Bounds GetWorldBounds(this Camera cam)
    {
        Vector3 topRight = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        Vector3 bottomLeft = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        // Centred on the camera with the corner difference as size; an orthographic size of 5 at
        // 16:9 gives about 17.8 by 10, while a perspective camera at z 0 puts both corners at the
        // camera, giving size zero.
        Bounds bounds = new Bounds(cam.transform.position, topRight - bottomLeft);
        return bounds;
    }
} //Camera
