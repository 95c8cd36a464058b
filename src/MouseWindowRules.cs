/*
 * Handles mouse selection, dragging and depth scrolling of windows. On a left press with the
 * default cursor, Update casts a ray against the Header and Webview layers: a hit makes that
 * window active through SetActiveWindow, and a miss releases it through ResetMouseWindow. While a
 * header press is held, the window follows the cursor on its own depth plane, and the camera eases
 * after it when the window nears the screen edge. After a double click on the header, the mouse
 * wheel pushes the window along its forward axis. Update writes the window's targetPosition,
 * FixedUpdate moves the rigidbody toward it, and ResetMouseWindow restores the window's UI, queues
 * a save and clears the active window it shares with GameManager.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

public class MouseWindowRules : MonoBehaviour
{
    CameraController cameraController;
    GameManager gameManager;
    Ray ray;
    /// <summary>
    /// Mask for the Header layer; it is OR-ed with webviewBorderMask so one click raycast can hit
    /// either layer.
    /// </summary>
    int borderMask;
    int webviewBorderMask;
    public WindowEntity activeWindow;
    public bool isDragging;
    /// <summary>
    /// True after two header presses within timeThreshold seconds; while set, the webview stops
    /// taking input and the mouse wheel moves the window in depth.
    /// </summary>
    public bool isDoubleClick;
    /// <summary>
    /// Greatest gap, in seconds, between two header presses that still counts as a double click.
    /// </summary>
    float timeThreshold = 0.5f;
    float lastTapTime;

    /// <summary>
    /// Offset from the cursor's point on the window's plane to the window's position, taken at
    /// selection so the window keeps its grip point instead of jumping under the cursor.
    /// </summary>
    Vector3 dragOffset;
    /// <summary>
    /// Rate of the camera follow: with decay 3 at 60 frames per second, each frame covers 1 -
    /// e^-0.05, about 4.9%, of the remaining distance.
    /// </summary>
    float decay = 3f;
    float positionZ;
    /// <summary>
    /// Camera position minus the cursor point at selection; adding it to a later cursor point gives
    /// a camera target with the same relative offset.
    /// </summary>
    Vector3 cameraDistance;
    public bool isHeaderHit;

    void Awake()
    {
        gameManager = GetComponent<GameManager>();
        // Needs a Player-tagged object that carries a CameraController.
        cameraController = GameObject.FindWithTag("Player").GetComponent<CameraController>();

        borderMask = LayerMask.GetMask("Header");
        webviewBorderMask = LayerMask.GetMask("Webview");
    }

    /// <summary>
    /// Because Update is async void, code after an await may resume in a later frame if the awaited
    /// save has not finished yet.
    /// </summary>
    async void Update()
    {
        // In full screen, clicking and dragging are skipped, but the double-click scroll and the
        // Escape handling below still run.
        if (gameManager.controlHeaderState.isFullScreen == false)
        {
            // Presses made while a cursor other than the default is shown are ignored.
            if (Mouse.current.leftButton.wasPressedThisFrame && gameManager.cursorController.isDefaultCursor)
            {
                ray = cameraController.mainCamera.ScreenPointToRay(Input.mousePosition);
                // Physics.Raycast reports the closest hit, so whichever header or webview collider
                // is nearest along the ray wins.
                if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, borderMask | webviewBorderMask))
                {

                    // isHeaderHit decides whether this press may start a drag and whether it
                    // counts toward a double click.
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
                    // A click on empty space releases the active window.
                    await ResetMouseWindow();
                }
            }
            // Dragging only goes on while the press that began on a header is still held.
            if (isDragging && Mouse.current.leftButton.isPressed && activeWindow != null && isHeaderHit == true)
            {
                gameManager.cursorController.SetCursorImage(9);
                // The cursor is projected onto a plane at the window's current z, so dragging
                // never changes its depth.
                Vector3 worldPos = WindowHelper.GetMouseWorldOnPlane(activeWindow.transform.position.z, cameraController.mainCamera);
                activeWindow.transform.position = worldPos + dragOffset;
                // Keeping targetPosition in step stops FixedUpdate from pulling the window back
                // toward an older target.
                activeWindow.targetPosition = activeWindow.transform.position;

                Vector3 mouse = WindowHelper.GetMouseWorldOnPlane(activeWindow.transform.position.z, cameraController.mainCamera);
                Vector3 moveTarget = cameraDistance + mouse;
                // Only x and y follow the cursor; the camera keeps its current target depth.
                Vector3 clampCheck = new Vector3(moveTarget.x, moveTarget.y, cameraController.targetPosition.z);

                float threshold = 0.1f;
                Vector3 vpPos = cameraController.mainCamera.WorldToViewportPoint(activeWindow.transform.position);
                // With a 0.1 margin, a window at viewport x 0.05 moves the camera, while one at x
                // 0.5 does not.
                if (vpPos.x < threshold || vpPos.x > 1 - threshold || vpPos.y < threshold || vpPos.y > 1 - threshold)
                {
                    // Exponential smoothing that does not depend on frame rate: the fraction
                    // covered is 1 - e^(-decay * deltaTime).
                    cameraController.targetPosition = Vector3.Lerp(cameraController.targetPosition, clampCheck, 1f - Mathf.Exp(-decay * Time.deltaTime));
                }
            }
            // Releasing the button ends the drag wherever the cursor is.
            if (Mouse.current.leftButton.wasReleasedThisFrame)
            {
                isDragging = false;
                isHeaderHit = false;
            }
        }
        if (activeWindow != null)
        {
            // Wheel depth movement needs both a double click and the Mouse input state.
            if (isDoubleClick && cameraController.inputState == InputState.Mouse)
            {
                Vector2 scroll = cameraController.inputActions.Player.MouseWheel.ReadValue<Vector2>();
                // Wheel values of 0.01 or less are treated as no scroll.
                if (Mathf.Abs(scroll.y) > 0.01f)
                {
                    cameraController.scrollVelocity += scroll;
                    cameraController.SetZoomState(scroll.y * -1);
                }
                if (cameraController.scrollVelocity.sqrMagnitude > 0.001f)
                {
                    // Distance along the window's forward axis is velocity.y * trackpadZoomSpeed *
                    // deltaTime; subtracting it moves the window against forward for positive
                    // scroll.
                    Vector3 scrollMove = activeWindow.transform.forward * cameraController.scrollVelocity.y * gameManager.trackpadUtilities.trackpadZoomSpeed * Time.deltaTime;
                    activeWindow.targetPosition -= scrollMove;
                    cameraController.scrollVelocity = Vector2.Lerp(cameraController.scrollVelocity, Vector2.zero, 1f - Mathf.Exp(-cameraController.scrollDecay * Time.deltaTime));
                }
                // This decay runs on every double-click frame, so when the branch above also ran,
                // the velocity is damped twice in that frame.
                cameraController.scrollVelocity = Vector2.Lerp(cameraController.scrollVelocity, Vector2.zero, 1f - Mathf.Exp(-cameraController.scrollDecay * Time.deltaTime));
            }
            // Escape resets the camera and then releases the window, even in full screen.
            if (Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                cameraController.ResetCamera();
                await ResetMouseWindow();
            }
        }

    }

    /// <summary>
    /// Each physics step covers 1 - e^(-scrollDecay * fixedDeltaTime) of the gap to targetPosition;
    /// both the rigidbody and the transform get the floor-clamped result.
    /// </summary>
    public void FixedUpdate()
    {
        if (activeWindow != null && activeWindow.targetPosition != activeWindow.rb.position)
        {
            Vector3 nextPosition = Vector3.Lerp(activeWindow.rb.position, activeWindow.targetPosition, 1f - Mathf.Exp(-cameraController.scrollDecay * Time.fixedDeltaTime));
            activeWindow.rb.MovePosition(cameraController.GetFloorClamp(activeWindow.rb.position, nextPosition));
            activeWindow.transform.position = cameraController.GetFloorClamp(activeWindow.transform.position, nextPosition);
        }
    }

    /// <summary>
    /// Finds the window from the hit: first a WindowEntity on the collider's parent, then the
    /// windowEntity of a WebviewController on the grandparent, then one on the collider itself;
    /// with no hit, the windowEntity argument is used. A new window replaces the old one only after
    /// the old one's reset and save have been awaited. Then a press counts toward a double click,
    /// and the method either switches the window into depth-scroll mode or captures the drag
    /// offsets and starts a drag.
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
                // The previous window is reset and saved before the new one takes the shared
                // activeWindow fields.
                await ResetMouseWindow();
            }
            activeWindow = newActiveWindow;
            gameManager.activeWindow = activeWindow;
            activeWindow.headerEntity.headerUi.SetHeaderColor(true);
            activeWindow.webviewController.SetWebviewActive(true);
            // The trackpad plugin is stopped while the webview takes input; the double-click
            // branch and the reset start it again.
            gameManager.trackpadUtilities.SetTrackpadPluginRunningState(false);
        }
        // While already in double-click mode, further presses are not counted.
        if (Mouse.current.leftButton.wasPressedThisFrame && activeWindow != null && !isDoubleClick)
        {
            SetDoubleTap();
        }
        if (isDoubleClick)
        {
            activeWindow.webviewController.SetWebviewActive(false);
            gameManager.trackpadUtilities.SetTrackpadPluginRunningState(true);
        }
        else
        {
            // Local depth is recorded only when the window's parent carries its workspace's tag.
            if (activeWindow.transform.parent.CompareTag(activeWindow.workspaceEntity.tag))
            {
                positionZ = activeWindow.transform.localPosition.z;
            }
            activeWindow.controlWindow.controlWindowUi.SetSelectedButtons();


            Vector3 worldPos = WindowHelper.GetMouseWorldOnPlane(activeWindow.transform.position.z, cameraController.mainCamera);

            // Example: window at (5,2), cursor point at (4,1) gives an offset of (1,1,0); a later
            // cursor point at (6,3) puts the window at (7,4).
            dragOffset = activeWindow.transform.position - worldPos;
            cameraDistance = cameraController.transform.position - WindowHelper.GetMouseWorldOnPlane(activeWindow.transform.position.z, cameraController.mainCamera);
            isDragging = true;
        }
    }

    /// <summary>
    /// Does nothing when no window is active. Otherwise it restores default buttons, leaves full
    /// screen, turns the webview off and the trackpad plugin on, clears the header highlight,
    /// rewrites the window settings with the first workspace's Id and awaits a queued save. The
    /// shared fields are cleared only after the save, so activeWindow still points to the window
    /// being saved while the await is pending.
    /// </summary>
    public async Task ResetMouseWindow()
    {
        if (activeWindow == null)
        {
            return;
        }

        activeWindow.controlWindow.controlWindowUi.SetDefaultButtons();
        gameManager.controlHeaderState.isFullScreen = false;
        activeWindow.webviewController.SetWebviewActive(false);
        gameManager.trackpadUtilities.SetTrackpadPluginRunningState(true);
        activeWindow.headerEntity.headerUi.SetHeaderColor(false);
        // Requires initHttp.workspaces to hold at least one entry.
        activeWindow.SetWindowSettings(activeWindow, gameManager.initHttp.workspaces[0].Id, "", "", null);
        await gameManager.persistencyManager
                .queueHttpController
                .QueueSaveRequest(activeWindow);
        isDoubleClick = false;
        activeWindow = null;
        gameManager.activeWindow = null;
    }

    /// <summary>
    /// Only header presses count. Taps at 10.0 s and 10.4 s give 0.4 ≤ 0.5, a double click; taps at
    /// 10.0 s and 10.7 s do not. Each header press becomes the new reference time.
    /// </summary>
    void SetDoubleTap()
    {
        if (isHeaderHit)
        {
            float timeSinceLastTap = Time.time - lastTapTime;
            isDoubleClick = timeSinceLastTap <= timeThreshold;
            lastTapTime = Time.time;
        }
    }


}
