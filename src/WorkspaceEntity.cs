using UnityEngine;

/// <summary>
/// A workspace; lastCameraPosition is the camera's offset from it, stored when the player zooms out of it.
/// </summary>
public class WorkspaceEntity : MonoBehaviour
{
    public Vector3 lastCameraPosition;
}
