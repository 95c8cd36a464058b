using UnityEngine;

/// <summary>
/// Takes the pan deltas and the pinch zoom value from the native trackpad plugin each frame, and turns them
/// into positions.
/// </summary>
public class TrackpadUtilities : MonoBehaviour
{
    public float panDeltaX;
    public float panDeltaY;
    public float zoom;
    public float trackpadPanSpeed = 0.1f;
    public float trackpadZoomSpeed = 50f;

    void Update()
    {
        panDeltaX = TrackpadPlugin.GetPanDeltaX();
        panDeltaY = TrackpadPlugin.GetPanDeltaY();
        zoom = TrackpadPlugin.GetZoom();
    }

    public void SetTrackpadPluginRunningState(bool isRunning)
    {
        if (isRunning)
        {
            TrackpadPlugin.StartTracking();
        }
        else
        {
            TrackpadPlugin.StopTracking();
        }
    }

    /// <summary>
    /// A pan gives the target's position moved by this frame's pan; a zoom gives the offset along the target's
    /// forward for the zoom change since lastZoom.
    /// </summary>
    public Vector3 GetTargetPosition(bool isPan, float lastZoom, GameObject target)
    {
        if (isPan)
        {
            return target.transform.position + new Vector3(panDeltaX, panDeltaY, 0) * trackpadPanSpeed;
        }
        return target.transform.forward * (zoom - lastZoom) * trackpadZoomSpeed;
    }
}
