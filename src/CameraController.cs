using UnityEngine;

public enum InputState { Mouse, Trackpad }

public enum ZoomState { ZoomIn, ZoomOut }

/// <summary>
/// Moves the player, whose child 0 is the main camera. The player eases to targetPosition each frame. In
/// mouse mode with no window selected, the wheel zooms the camera along its forward, with the sign the
/// window zoom in MouseWindowRules uses.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera mainCamera;
    public InputState inputState = InputState.Mouse;
    public InputActions inputActions;
    public Vector3 targetPosition;
    public Vector2 scrollVelocity;
    public float scrollDecay = 5f;
    public float followDecay = 10f;
    public float lastZoom;
    public ZoomState zoomState;
    public float floorY = -100f;
    GameManager gameManager;
    Vector3 startPosition;

    void Awake()
    {
        mainCamera = transform.GetChild(0).GetComponent<Camera>();
        inputActions = new InputActions();
        gameManager = FindFirstObjectByType<GameManager>();
        startPosition = transform.position;
        targetPosition = startPosition;
    }

    void Update()
    {
        if (inputState == InputState.Mouse && gameManager.activeWindow == null)
        {
            Vector2 scroll = inputActions.Player.MouseWheel.ReadValue<Vector2>();
            if (Mathf.Abs(scroll.y) > 0.01f)
            {
                scrollVelocity += scroll;
                SetZoomState(scroll.y * -1);
            }
            if (scrollVelocity.sqrMagnitude > 0.001f)
            {
                targetPosition += transform.forward * scrollVelocity.y * gameManager.trackpadUtilities.trackpadZoomSpeed * Time.deltaTime;
            }
            scrollVelocity = Vector2.Lerp(scrollVelocity, Vector2.zero, 1f - Mathf.Exp(-scrollDecay * Time.deltaTime));
        }
        transform.position = Vector3.Lerp(transform.position, targetPosition, 1f - Mathf.Exp(-followDecay * Time.deltaTime));
    }

    /// <summary>
    /// A negative value zooms in, a positive one zooms out; zero keeps the state.
    /// </summary>
    public void SetZoomState(float value)
    {
        if (value < 0)
        {
            zoomState = ZoomState.ZoomIn;
        }
        else if (value > 0)
        {
            zoomState = ZoomState.ZoomOut;
        }
    }

    public void ResetCamera()
    {
        targetPosition = startPosition;
        scrollVelocity = Vector2.zero;
    }

    public void TeleportTo(Vector3 position)
    {
        targetPosition = position;
        transform.position = position;
    }

    /// <summary>
    /// The floor rule: no move from current ends below floorY.
    /// </summary>
    public Vector3 GetFloorClamp(Vector3 current, Vector3 next)
    {
        return new Vector3(next.x, Mathf.Max(next.y, floorY), next.z);
    }
}
