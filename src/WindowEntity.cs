using UnityEngine;

/// <summary>
/// A window in a workspace: its parts, the position it eases to, and its saved settings.
/// </summary>
public class WindowEntity : MonoBehaviour
{
    public Vector3 targetPosition;
    public Rigidbody rb;
    public BoxCollider boxCollider;
    public GameObject[] borders;
    public HeaderEntity headerEntity;
    public ControlWindow controlWindow;
    public WebviewController webviewController;
    public WorkspaceEntity workspaceEntity;
    public GameManager gameManager;
    public WindowSettings windowSettings = new WindowSettings();

    void Awake()
    {
        targetPosition = transform.position;
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// Stamps the workspace id and the window's current position into its settings; the other values are
    /// stored only when given, so "" or null keeps what is stored.
    /// </summary>
    public void SetWindowSettings(WindowEntity window, string workspaceId, string title, string iconUrl, int[] contentResolution, string url = null)
    {
        WindowSettings settings = window.windowSettings;
        Vector3 position = window.transform.position;
        settings.workspaceId = workspaceId;
        settings.position = new[] { position.x, position.y, position.z };
        if (!string.IsNullOrEmpty(title))
        {
            settings.title = title;
        }
        if (!string.IsNullOrEmpty(iconUrl))
        {
            settings.iconUrl = iconUrl;
        }
        if (contentResolution != null)
        {
            settings.contentResolution = contentResolution;
        }
        if (!string.IsNullOrEmpty(url))
        {
            settings.url = url;
        }
    }
}
