using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : SceneTest
{
    [Fact]
    public void ClickSelectsAWindowAndAClickOnEmptySpaceDeselectsAndSavesIt()
    {
        // Turning W2's web view off is expected to disable clicking on its prefab, the opposite of
        // what selecting W1 does below.
        W2.webviewController.SetWebviewActive(false);
        Assert.False(W2.webviewController.webViewPrefab.ClickingEnabled);
        Do(Header(W1), "click");
        Assert.Same(W1, scene.gameManager.activeWindow);
        Assert.Equal(W1.headerEntity.headerUi.selectedColor, W1.headerEntity.GetComponent<MeshRenderer>().material.color);
        Assert.True(W1.webviewController.webViewPrefab.ClickingEnabled);
        Assert.False(TrackpadPlugin.isRunning);
        Assert.True(W1.controlWindow.controlWindowUi.selectedButtons.activeSelf);
        // The click at 960,1000 is treated as empty space: it clears the selection, and W1's
        // settings reach the server carrying workspaceId home.
        Do("move 960 1000", "click");
        Assert.Null(scene.gameManager.activeWindow);
        Assert.False(W1.webviewController.webViewPrefab.ClickingEnabled);
        Assert.Equal("home", (string)Saved("w1")["workspaceId"]);
    }

    [Fact]
    public void DraggingAHeaderKeepsTheGrabOffsetAndTheCameraFollowsAtTheEdge()
    {
        // The press lands 5 units right of W1's centre, so moving the pointer to x -30 should put
        // the window centre at -35, keeping the grab offset.
        Do(Header(W1, 5), "press", MoveTo(new Vector3(-30, 11, 50)));
        Near(new Vector3(-35, 0, 50), W1.transform.position);
        // Holding the dragged window near the left screen edge is expected to pull the camera left
        // past x -10.
        Do("move 10 746", "run 30", "release");
        Assert.True(Player.transform.position.x < -10);
    }

    [Fact]
    public void DoubleClickOnAHeaderThenTheWheelMovesTheWindowAlongItsForward()
    {
        // Only z may change: x stays at 20 and the camera stays at the origin, so the wheel moved
        // the window rather than the camera.
        Do(Header(W2), "click", "click", "wheel 5", "run 100");
        Assert.True(W2.transform.position.z < 30);
        Near(new Vector3(20, 0, W2.transform.position.z), W2.transform.position);
        Near(Vector3.zero, Player.transform.position);
    }

    [Fact]
    public void EscapeResetsTheCameraAndDeselectsInEitherInputMode()
    {
        foreach (string mode in new[] { "mouse", "trackpad" })
        {
            // Each pass first wheels in mouse mode so the camera has moved, then switches to the
            // mode under test before selecting and pressing escape.
            Do("mode mouse", "wheel 2", "run 50", "mode " + mode, Header(W1), "click", "escape", "run 50");
            Near(Vector3.zero, Player.transform.position);
            Assert.Null(scene.gameManager.activeWindow);
        }
    }

    [Fact]
    public void TrackpadTapSelectsAndDoubleTapLetsPanAndPinchMoveTheWindow()
    {
        Do("mode trackpad", Header(W1), "click");
        Assert.Same(W1, scene.gameManager.activeWindow);
        Assert.False(W1.boxCollider.enabled);
        // The second click counts as the double tap, after which a pan of -300 carries W1 to x
        // -50.
        Do("click", "pan -300 0", "run 100");
        Near(new Vector3(-50, 0, 50), W1.transform.position);
        Do("pan -100 0", "run 30");
        Assert.True(Player.targetPosition.x < 0);
        // A pinch of 0.2 is expected to move W1 back to z 60 and on to x -60.
        Do("pinch 0.2", "run 100");
        Near(new Vector3(-60, 0, 60), W1.transform.position);
        Do("escape", "run 20");
        Assert.True(W1.boxCollider.enabled && W1.borders.All(b => b.GetComponent<BoxCollider>().enabled));
    }

    [Fact]
    public void WheelZoomsTheCameraThroughThePortalAndBack()
    {
        Do("wheel 20", "run 80");
        // Zooming far enough switches the current workspace to the portal one and leaves the
        // camera beyond z 1000; zooming back returns home and leaves (2,0,0) as the portal
        // workspace's remembered offset.
        Assert.Same(scene.portalWorkspace, Current);
        Assert.True(Player.transform.position.z > 1000);
        Do("wheel -20", "run 80");
        Assert.Same(scene.homeWorkspace, Current);
        Assert.True(Player.transform.position.z < 130);
        Near(new Vector3(2, 0, 0), scene.portalWorkspace.GetComponent<WorkspaceEntity>().lastCameraPosition);
    }

    [Fact]
    public void PortalCameraFollowsThePlayerCameraOffset()
    {
        Do("wheel 3", "run 50");
        // The portal camera is expected to sit at the player camera's position shifted by
        // (-2,0,850).
        Near(Player.mainCamera.transform.position + new Vector3(-2, 0, 850), scene.portal.portalCamera.transform.position);
    }

    [Fact]
    public void PortalSurfaceShowsItsCameraTextureAtDisplaySize()
    {
        Texture shown = scene.portal.portalRenderer.material.mainTexture;
        Assert.Same(scene.portal.portalCamera.targetTexture, shown);
        Assert.Equal((Display.main.systemWidth, Display.main.systemHeight), (shown.width, shown.height));
    }

    [Fact]
    public void NavigatingToANewAddressSavesItAndTheSameAddressSavesNothing()
    {
        // Repeating the same address must add no second save, so the server ends up holding
        // exactly one body.
        Do("navigate w1 https://example.com/new");
        Assert.Equal("https://example.com/new", (string)Saved("w1")["url"]);
        Do("navigate w1 https://example.com/new");
        Assert.Single(scene.server.saves);
    }

    [Fact]
    public void WorkspacesLoadFromTheServerAtStart()
    {
        Assert.Equal(new[] { "home", "portal" }, scene.gameManager.initHttp.workspaces.Select(w => w.Id));
    }
}
