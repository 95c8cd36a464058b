/*
 * Projects the cursor onto the plane at z = zValue, facing world forward, and returns the hit
 * point; returns Vector3.zero when the ray is parallel to the plane or points away from it.
 */
using UnityEngine;

public class WindowHelper : MonoBehaviour
{
    public static Vector3 GetMouseWorldOnPlane(float zValue, Camera mainCamera)
    {
        Plane plane = new Plane(Vector3.forward, new Vector3(0, 0, zValue));
        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);

        if (plane.Raycast(ray, out float enter))
        {
            return ray.GetPoint(enter);
        }

        return Vector3.zero;
    }
}
