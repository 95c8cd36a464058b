/*
 * Records the current workspace object; the host sets it when building.
 */
using UnityEngine;

public class WorkspaceController : MonoBehaviour
{
    public GameObject currentWorkspace;
}
