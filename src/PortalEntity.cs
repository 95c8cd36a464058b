/*
 * Groups one portal's camera, render surface, enter and exit triggers, and the workspaces it
 * joins.
 */
using UnityEngine;

public class PortalEntity : MonoBehaviour
{
    public Camera portalCamera;
    public MeshRenderer portalRenderer;
    public GameObject portalEnterCollider;
    public GameObject portalExitCollider;
    public GameObject portalWorkspace;
    public GameObject previousWorkspace;
}
