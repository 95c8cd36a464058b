/*
 * Each frame, places this portal camera relative to its portal as the player's camera is relative
 * to the other portal, less the linked workspace's stored camera offset.
 */
using UnityEngine;

public class PortalCamera : MonoBehaviour
{
    Transform playerCamera;
    public Transform portal;
    public Transform otherPortal;

    [SerializeField] PortalEntity portalEntity;
    void Start()
    {
        // The first child of the Player-tagged object is taken as the player's camera.
        playerCamera = GameObject.FindGameObjectWithTag("Player").transform.GetChild(0);
    }

    Vector3 test = new Vector3(0, 1500, 0);

    void Update()
    {

        Vector3 playerOffsetFromPortal = playerCamera.position - otherPortal.position - portalEntity.portalWorkspace.GetComponent<WorkspaceEntity>().lastCameraPosition;
        transform.position = portal.position + playerOffsetFromPortal;
    }
}
