using UnityEngine;

/// <summary>
/// Gives the portal camera a render texture at full display size and shows it on the portal
/// surface.
/// </summary>
public class PortalTextureSetup : MonoBehaviour
{
    PortalEntity portalEntity;
    Camera portalCamera;
    MeshRenderer rendererPlane;
    void Awake()
    {
        portalEntity = GetComponent<PortalEntity>();
        portalCamera = portalEntity.portalCamera;
        rendererPlane = portalEntity.portalRenderer;
    }

    void Start()
    {
        if (portalCamera.targetTexture != null)
        {
            // Releases an assigned texture first so its GPU memory is not held after the
            // replacement.
            portalCamera.targetTexture.Release();
        }
        portalCamera.targetTexture = new RenderTexture(Display.main.systemWidth, Display.main.systemHeight, 24);
        rendererPlane.materials[0].mainTexture = portalCamera.targetTexture;
    }

    void OnDestroy()
    {
        // Releases the texture made in Start, so its GPU memory is not held after the portal is gone.
        if (portalCamera != null)
        {
            portalCamera.targetTexture.Release();
        }
    }

}
