/*
 * Moves the player between workspaces when it passes through a portal trigger. OnTriggerEnter and
 * OnTriggerExit track whether the player overlaps the trigger and switch the current workspace by
 * zoom state. Update waits until the player is behind the trigger's up axis and then teleports.
 * Zooming out through the exit trigger stores the camera offset in the workspace being left and
 * returns to the previous workspace. Zooming in through the enter trigger brings back the target
 * workspace's stored offset.
 */
using UnityEngine;

public class PortalTeleporter : MonoBehaviour
{
    public PortalEntity portalEntity;
    WorkspaceController workspaceController;
    Transform player;
    /// <summary>
    /// Transform whose position is the teleport destination.
    /// </summary>
    public Transform reciever;
    bool playerIsOverlapping = false;
    CameraController cameraController;
    void Awake()
    {
        workspaceController = FindFirstObjectByType<WorkspaceController>();

        player = GameObject.FindGameObjectWithTag("Player").transform;
        cameraController = player.GetComponent<CameraController>();
    }

    // Update is called once per frame
    void Update()
    {
        // Crossing checks run only while the player is inside this trigger.
        if (!playerIsOverlapping) return;

        Vector3 portalToPlayer = player.position - transform.position;
        float dotProduct = Vector3.Dot(transform.up, portalToPlayer);

        // A negative dot product means the player is on the side opposite transform.up, so it has
        // crossed the portal plane.
        if (dotProduct < 0f)
        {
            if (cameraController.zoomState == ZoomState.ZoomOut && gameObject == portalEntity.portalExitCollider)
            {
                HandleZoomOut();
            }
            else if (cameraController.zoomState == ZoomState.ZoomIn && gameObject == portalEntity.portalEnterCollider)
            {
                HandleZoomIn(portalToPlayer);
            }

            // Cleared after any crossing, teleported or not, so one pass through the trigger is
            // handled only once.
            playerIsOverlapping = false;
        }
    }

    void HandleZoomOut()
    {
        // Stores the workspace position minus the camera target in x and y, with z zero; for
        // example, a workspace at x 100 and a target at x 90 store 10.
        workspaceController.currentWorkspace.GetComponent<WorkspaceEntity>().lastCameraPosition =
            new Vector3(portalEntity.portalWorkspace.transform.position.x - cameraController.targetPosition.x,
                        portalEntity.portalWorkspace.transform.position.y - cameraController.targetPosition.y,
                        0);
        workspaceController.currentWorkspace = portalEntity.previousWorkspace;
        cameraController.TeleportTo(reciever.position);
        player.position = reciever.position;
    }

    void HandleZoomIn(Vector3 portalToPlayer)
    {
        Vector3 workspaceCameraPosition = portalEntity.portalWorkspace.GetComponent<WorkspaceEntity>().lastCameraPosition;
        // A stored offset holding NaN falls back to zero.
        if (float.IsNaN(workspaceCameraPosition.x) || float.IsNaN(workspaceCameraPosition.y))
        {
            workspaceCameraPosition = Vector3.zero;
        }

        workspaceController.currentWorkspace = portalEntity.portalWorkspace;

        // Example: receiver (0,0,-50), portalToPlayer (0,0,-1) and stored offset (10,5,0) give
        // (-10,-5,-51).
        Vector3 teleportPosition = reciever.position + portalToPlayer - new Vector3(workspaceCameraPosition.x, workspaceCameraPosition.y, 0);
        cameraController.TeleportTo(teleportPosition);
        player.position = teleportPosition;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            playerIsOverlapping = true;

            // Entering while zooming in switches the current workspace before any teleport.
            if (cameraController.zoomState == ZoomState.ZoomIn)
            {
                workspaceController.currentWorkspace = portalEntity.portalWorkspace;
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            playerIsOverlapping = false;

            // Leaving while zooming out switches back to the previous workspace.
            if (cameraController.zoomState == ZoomState.ZoomOut)
            {
                workspaceController.currentWorkspace = portalEntity.previousWorkspace;
            }
        }
    }
}
