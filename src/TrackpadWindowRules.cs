/*
 * Handles selecting and moving windows with the trackpad, alongside the mouse handling but gated
 * on InputState.Trackpad. A left press casts a ray against the Header and Webview layers and
 * either selects a window through SetActiveWindow or releases it through ResetTrackpadWindow.
 * After a double tap on the header, pan deltas from trackpadUtilities set the window's
 * targetPosition and can pull the camera along at a screen border, and zoom changes push the
 * window in depth. Escape releases the window only after panning stops. FixedUpdate eases the
 * rigidbody toward targetPosition, and a coroutine turns the window's colliders off on selection
 * and back on after a short delay on release.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

public class TrackpadWindowRules : MonoBehaviour
{
    CameraController cameraController;
    GameManager gameManager;
    Ray ray;
    int headerBorderMask;
    int webviewBorderMask;
    public WindowEntity activeWindow;
    float lastTapTime;
    float timeThreshold = 0.5f;
    public bool isDoubleTap;
    /// <summary>
    /// Holds an Escape press made during a pan so the release can happen once panning stops.
    /// </summary>
    public bool escPressed;
    float positionZ;
    public float panSpeed = 2f;
    /// <summary>
    /// Set once the overlap adjustment in OverlappedWindow has moved the windows, so it runs once
    /// per overlap; cleared on release.
    /// </summary>
    public bool isOverlapped = false;
    float decay = 3f;
    bool isHeaderHit;
    Vector3 cameraDistance;
    void Awake()
    {
        gameManager = GetComponent<GameManager>();
        cameraController = GameObject.FindWithTag("Player").GetComponent<CameraController>();

        headerBorderMask = LayerMask.GetMask("Header");
        webviewBorderMask = LayerMask.GetMask("Webview");
    }
    /// <summary>
    /// Because Update is async void, code after an await may resume in a later frame if the awaited
    /// save has not finished yet.
    /// </summary>
    async void Update()
    {
        if (gameManager.controlHeaderState.isFullScreen == false)
        {
            ray = cameraController.mainCamera.ScreenPointToRay(Input.mousePosition);
            // Only presses made in the Trackpad input state with the default cursor select or
            // release windows.
            if (Mouse.current.leftButton.wasPressedThisFrame && cameraController.inputState == InputState.Trackpad && gameManager.cursorController.isDefaultCursor)
            {
                if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, headerBorderMask | webviewBorderMask))
                {
                    if (hit.collider.tag == "Header")
                    {
                        isHeaderHit = true;
                    }
                    else
                    {
                        isHeaderHit = false;
                    }
                    await SetActiveWindow(hit);
                }
                else
                {
                    await ResetTrackpadWindow();
                }
            }

            if (activeWindow != null)
            {
                // A pan counts when either delta's magnitude is above 1.
                if ((Mathf.Abs(gameManager.trackpadUtilities.panDeltaX) > 1) || (Mathf.Abs(gameManager.trackpadUtilities.panDeltaY) > 1))
                {
                    if (Keyboard.current.escapeKey.wasPressedThisFrame && activeWindow != null)
                    {

                        escPressed = true;
                    }
                    // While Escape is held in memory and panning continues, Update returns here,
                    // which skips the zoom, release and button-up checks for that frame.
                    if (escPressed == true)
                    {
                        return;
                    }
                    if (isDoubleTap == true)
                    {
                        // The window's target comes from the pan and the last zoom, and is
                        // floor-clamped against the rigidbody's current position.
                        Vector3 targetPosition = gameManager.trackpadUtilities.GetTargetPosition(true, cameraController.lastZoom, activeWindow.gameObject);
                        SetPositionZ();
                        activeWindow.targetPosition = cameraController.GetFloorClamp(activeWindow.rb.position, targetPosition);
                        // The same pan computation run for the camera object gives its target;
                        // only x and y are used, with the camera's current target depth.
                        Vector3 windowMovePosition = gameManager.trackpadUtilities.GetTargetPosition(true, cameraController.lastZoom, cameraController.gameObject);
                        Vector3 centerTarget = new Vector3(windowMovePosition.x, windowMovePosition.y, cameraController.targetPosition.z);

                        // The camera follows only when the window sits at a border and the move
                        // heads outward past it.
                        if (IsWindowAtBorder(centerTarget))
                        {
                            cameraController.targetPosition = centerTarget;
                        }

                    }

                }

                // A zoom value is applied once: lastZoom is updated below, so an unchanged value
                // does nothing on later frames.
                if ((cameraController.lastZoom != gameManager.trackpadUtilities.zoom) && isDoubleTap)
                {
                    cameraController.scrollVelocity = Vector2.zero;
                    // Velocity is replaced, not added to; for example, zoom 0.02 gives
                    // scrollVelocity (0,20).
                    cameraController.scrollVelocity += gameManager.trackpadUtilities.zoom * Vector2.up * 1000;

                    // With false, GetTargetPosition returns an offset that is added to the
                    // window's target.
                    activeWindow.targetPosition += gameManager.trackpadUtilities.GetTargetPosition(false, cameraController.lastZoom, activeWindow.gameObject);
                    cameraController.lastZoom = gameManager.trackpadUtilities.zoom;
                    cameraController.SetZoomState(cameraController.lastZoom);


                }

                // Both deltas below 1 means panning has stopped; a delta of exactly 1 counts as
                // neither panning nor stopped.
                if ((Mathf.Abs(gameManager.trackpadUtilities.panDeltaX) < 1) && (Mathf.Abs(gameManager.trackpadUtilities.panDeltaY) < 1))
                {
                    if (escPressed == true || Keyboard.current.escapeKey.wasPressedThisFrame)
                    {

                        if (activeWindow != null)
                        {
                            // Cleared before the save is awaited, so later frames do not run the reset again.
                            escPressed = false;
                            cameraController.ResetCamera();
                            await ResetTrackpadWindow();
                        }
                    }

                }
                if (Mouse.current.leftButton.wasReleasedThisFrame)
                {
                    isHeaderHit = false;
                }
            }
        }
    }

    public void FixedUpdate()
    {

        // Each physics step covers 1 - e^(-scrollDecay * fixedDeltaTime) of the gap to
        // targetPosition; both the rigidbody and the transform get the floor-clamped result.
        if (activeWindow != null && activeWindow.targetPosition != activeWindow.rb.position)
        {
            Vector3 nextPosition = Vector3.Lerp(activeWindow.rb.position, activeWindow.targetPosition, 1f - Mathf.Exp(-cameraController.scrollDecay * Time.fixedDeltaTime));
            activeWindow.rb.MovePosition(cameraController.GetFloorClamp(activeWindow.rb.position, nextPosition));
            activeWindow.transform.position = cameraController.GetFloorClamp(activeWindow.transform.position, nextPosition);
        }
    }

    /// <summary>
    /// Finds the window in the same order as the mouse handling: a WindowEntity on the collider's
    /// parent, then the windowEntity of a WebviewController on the grandparent, then one on the
    /// collider itself, or the argument when there is no hit. The window's colliders are switched
    /// off on every call. On a double tap, the webview is turned off, the mouse handling's active
    /// window is reset, and the method returns early without setting up buttons.
    /// </summary>
    public async Task SetActiveWindow(RaycastHit? hit = null, WindowEntity windowEntity = null)
    {
        WindowEntity newActiveWindow = windowEntity;

        if (hit != null)
        {
            newActiveWindow = hit?.collider.transform.parent.gameObject.GetComponent<WindowEntity>();
            if (newActiveWindow == null)
            {
                newActiveWindow = hit?.collider.transform.parent.parent.GetComponent<WebviewController>()?.windowEntity;
            }
            if (newActiveWindow == null)
            {
                newActiveWindow = hit?.collider.transform.GetComponent<WindowEntity>();
            }
        }

        if (activeWindow != newActiveWindow)
        {
            if (activeWindow != null)
            {

                await ResetTrackpadWindow();
            }
            activeWindow = newActiveWindow;
            gameManager.activeWindow = activeWindow;
            activeWindow.headerEntity.headerUi.SetHeaderColor(true);
            activeWindow.webviewController.SetWebviewActive(true);
            gameManager.trackpadUtilities.SetTrackpadPluginRunningState(false);
        }

        // With status false the coroutine does not yield before its first step, so the colliders
        // turn off at once.
        StartCoroutine(SetCollider(activeWindow, false));
        if (Mouse.current.leftButton.wasPressedThisFrame && activeWindow != null && isDoubleTap == false)
        {
            SetDoubleTap();
        }
        if (isDoubleTap == true)
        {
            activeWindow.webviewController.SetWebviewActive(false);
            gameManager.trackpadUtilities.SetTrackpadPluginRunningState(true);
            // Releases any window held by the mouse handling; that reset returns at once if it
            // holds none.
            await gameManager.mouseWindowRules.ResetMouseWindow();
            return;
        }
        else
        {
            // Records world depth only when the window's parent carries its workspace's tag.
            if (activeWindow.transform.parent.CompareTag(activeWindow.workspaceEntity.tag) && isDoubleTap == false)
            {
                positionZ = activeWindow.transform.position.z;
            }
        }
        cameraDistance = cameraController.transform.position - WindowHelper.GetMouseWorldOnPlane(activeWindow.transform.position.z, cameraController.mainCamera);
        activeWindow.controlWindow.controlWindowUi.SetSelectedButtons();
    }

    public void SetWorkspaceParent()
    {
    }

    public void SetCameraParent()
    {
    }

    /// <summary>
    /// Records the active window's current world depth; does nothing when no window is active.
    /// </summary>
    public void SetPositionZ()
    {
        if (activeWindow != null)
            positionZ = activeWindow.transform.position.z;
    }

    /// <summary>
    /// Acts only in the Trackpad input state with an active window. lastTapTime is zeroed, so the
    /// next tap is measured from time zero and cannot pair with a tap made before the release. The
    /// shared fields are cleared after the save is awaited.
    /// </summary>
    public async Task ResetTrackpadWindow()
    {

        if (cameraController.inputState == InputState.Trackpad && (activeWindow != null))
        {

            lastTapTime = 0;

            // The coroutine keeps its own reference to the window, so colliders are re-enabled
            // 0.25 s later even though activeWindow has been cleared by then.
            StartCoroutine(SetCollider(activeWindow, true));
            activeWindow.controlWindow.controlWindowUi.SetDefaultButtons();
            gameManager.controlHeaderState.isFullScreen = false;
            activeWindow.webviewController.SetWebviewActive(false);
            gameManager.trackpadUtilities.SetTrackpadPluginRunningState(true);
            activeWindow.headerEntity.headerUi.SetHeaderColor(false);
            activeWindow.SetWindowSettings(activeWindow, gameManager.initHttp.workspaces[0].Id, "", "", null);
            await gameManager.persistencyManager
                .queueHttpController
                .QueueSaveRequest(activeWindow);
            isDoubleTap = false;
            escPressed = false;
            isOverlapped = false;
            activeWindow = null;
            gameManager.activeWindow = null;
        }

    }

    /// <summary>
    /// Every 0.1 s, snaps the window's z to positionZ until the floored values match or the window
    /// is destroyed; for example, z values 10.3 and 10.9 both floor to 10 and stop the loop.
    /// </summary>
    IEnumerator WaitForOldPosition(WindowEntity window)
    {
        while (window != null)
        {
            if (Mathf.FloorToInt(window.transform.position.z) == Mathf.FloorToInt(positionZ))
                break;
            window.transform.position = new Vector3(window.transform.position.x, window.transform.position.y, positionZ);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Disabling happens at once, while enabling waits 0.25 s. The parameter hides the field of the
    /// same name, and every border must carry a BoxCollider.
    /// </summary>
    IEnumerator SetCollider(WindowEntity activeWindow, bool status)
    {
        if (status == true)
        {
            yield return new WaitForSeconds(0.25f);
        }
        activeWindow.boxCollider.enabled = status;
        foreach (var item in activeWindow.borders)
        {
            item.GetComponent<BoxCollider>().enabled = status;
        }
    }

    /// <summary>
    /// Only header presses count. Taps 0.4 s apart make a double tap, while taps 0.7 s apart do
    /// not; each header press becomes the new reference time.
    /// </summary>
    void SetDoubleTap()
    {
        if (isHeaderHit)
        {
            float timeSinceLastTap = Time.time - lastTapTime;
            isDoubleTap = timeSinceLastTap <= timeThreshold;
            lastTapTime = Time.time;
        }
    }

    /// <summary>
    /// Applies only to a window parented under the Player-tagged object that has not been double
    /// tapped. It casts 100 units backward from the window, and if another Window is hit, it puts
    /// the active window 10 units in front of it and pushes the hit window 2 units back. Example:
    /// hit window at z 50 and camera at z -100 give zPosition 40, and 100 - 40 = 60 is not below
    /// 15, so 40 is kept.
    /// </summary>
    void OverlappedWindow()
    {
        if (activeWindow != null && !isDoubleTap)
        {
            if (activeWindow.transform.parent.CompareTag("Player"))
            {
                Vector3 position = activeWindow.transform.position;
                Debug.DrawRay(position, -activeWindow.transform.forward * 100, Color.red);

                if (Physics.Raycast(position, -activeWindow.transform.forward, out RaycastHit hit, 100) && hit.collider.CompareTag("Window") && hit.collider.gameObject != activeWindow.gameObject)
                {
                    if (isOverlapped == false)
                    {
                        float zPosition = hit.transform.position.z - 10f;
                        if (Mathf.Abs(cameraController.transform.position.z) - Mathf.Abs(zPosition) < 15)
                        {
                            zPosition = cameraController.transform.position.z + 10;
                        }
                        activeWindow.transform.position = new Vector3(activeWindow.transform.position.x, activeWindow.transform.position.y, zPosition);
                        hit.transform.position = new Vector3(hit.transform.position.x, hit.transform.position.y, hit.transform.position.z + 2);
                        isOverlapped = true;
                    }

                }
                else
                {
                    if (isOverlapped == true)
                    {
                        isOverlapped = false;
                    }
                }
            }

        }
    }
    /// <summary>
    /// Uses a 0.05 viewport margin and the direction from the camera's current target to the
    /// proposed one. A window at viewport x 0.03 with direction.x -0.7 returns true; the same
    /// window with direction.x 0.5 returns false.
    /// </summary>
    bool IsWindowAtBorder(Vector3 finalPosition)
    {
        // Check in Viewport Space
        float threshold = 0.05f;
        Vector3 viewportPos = cameraController.mainCamera.WorldToViewportPoint(activeWindow.transform.position);
        Vector3 directionVector = (finalPosition - cameraController.targetPosition).normalized;

        bool left = viewportPos.x < threshold;
        bool right = viewportPos.x > 1 - threshold;
        bool bottom = viewportPos.y < threshold;
        bool top = viewportPos.y > 1 - threshold;

        if (left && directionVector.x < 0) return true;
        if (right && directionVector.x > 0) return true;
        if (bottom && directionVector.y < 0) return true;
        if (top && directionVector.y > 0) return true;

        return false;
    }
}
