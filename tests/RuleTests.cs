/*
 * Pins down edge cases of the input rules, with the same SceneTest harness: which presses make a
 * double click, where a hit window is looked up, when selections are saved, when trackpad pans and
 * camera following apply, how zooming crosses the portal, and in what order saves reach the
 * server.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Vuplex.WebView;
using Xunit;

public class RuleTests : SceneTest
{
    [Fact]
    public void OnlyTwoHeaderPressesWithinHalfASecondMakeADoubleClick()
    {
        MouseWindowRules rules = scene.gameManager.mouseWindowRules;
        // A click at the window centre, off the header, does not count; one header press selects
        // W1 but is not yet a double click.
        Do(MoveTo(W1.transform.position), "click", Header(W1), "click");
        Assert.Same(W1, rules.activeWindow);
        Assert.False(rules.isDoubleClick);
        // After 30 frames the gap is too long, so only the next immediate click makes the double.
        Do("run 30", "click");
        Assert.False(rules.isDoubleClick);
        Do("click");
        Assert.True(rules.isDoubleClick);
    }

    [Fact]
    public void AWindowIsFoundOnTheHitColliderItselfLast()
    {
        // With W1 itself on the Header layer under a new Desktop parent, both the mouse and
        // trackpad rules must still resolve the hit to W1.
        scene.homeWorkspace.transform.parent = new GameObject("Desktop").transform;
        W1.gameObject.layer = LayerMask.NameToLayer("Header");
        Do("mode trackpad", MoveTo(W1.transform.position), "click");
        Assert.Same(W1, scene.gameManager.mouseWindowRules.activeWindow);
        Assert.Same(W1, scene.gameManager.GetComponent<TrackpadWindowRules>().activeWindow);
    }

    [Fact]
    public void OnlyASelectionIsSavedWhenAnotherWindowOrEmptySpaceIsClicked()
    {
        // Clicking empty space with nothing selected saves nothing; switching from W1 to W2 saves
        // only W1.
        Do("move 960 1000", "click");
        Assert.Empty(scene.server.saves);
        Do(Header(W1), "click", Header(W2), "click");
        Assert.Same(W2, scene.gameManager.activeWindow);
        Assert.NotNull(Saved("w1"));
        Assert.Null(Saved("w2"));
    }

    [Fact]
    public void TrackpadPanNeedsADoubleTapAndDeltasAboveOne()
    {
        Do("mode trackpad", Header(W1), "click", "pan -300 0", "run 50");
        Near(new Vector3(-20, 0, 50), W1.transform.position);
        // W1 stays at x -20 after a pan without a double tap, and after a 1,-1 pan whose deltas
        // are not above one.
        Do("click", "pan 1 -1", "run 50");
        Near(new Vector3(-20, 0, 50), W1.transform.position);
    }

    [Fact]
    public void CameraFollowsATrackpadMovedWindowOnlyAtABorderHeadingPastIt()
    {
        Do("mode trackpad", Header(W1), "click", "click", "pan -100 0", "run 50");
        Assert.Equal(0, Player.targetPosition.x);
        // Panning back right after reaching the border leaves the camera target at x 0.
        Do("pan -200 0", "run 100", "pan 50 0", "run 5");
        Assert.Equal(0, Player.targetPosition.x);
    }

    [Fact]
    public void CrossingThePortalWhileZoomingOutTeleportsNothing()
    {
        // A short forward zoom then a tiny reverse leaves the player zooming out beyond z 170,
        // still in the home workspace.
        Do("wheel 20", "run 3", "wheel -0.02", "run 80");
        Assert.Equal(ZoomState.ZoomOut, Player.zoomState);
        Assert.True(Player.transform.position.z > 170);
        Assert.Same(scene.homeWorkspace, Current);
    }

    [Fact]
    public void NaNStoredCameraOffsetFallsBackToZero()
    {
        scene.portalWorkspace.GetComponent<WorkspaceEntity>().lastCameraPosition = new Vector3(float.NaN, float.NaN, 0);
        Do("wheel 20", "run 80");
        Assert.Same(scene.portalWorkspace, Current);
        Near(new Vector3(-2, 0, Player.transform.position.z), Player.transform.position);
    }

    [Fact]
    public void SavesReachTheServerInTheOrderTheyWereQueued()
    {
        // The ten LoadUrl calls only queue in the stub page; the single run lets its Update raise
        // UrlChanged for each, in order.
        IWebView page = W1.webviewController.webViewPrefab.WebView;
        string[] urls = Enumerable.Range(0, 10).Select(i => "https://example.com/" + i).ToArray();
        foreach (string url in urls) page.LoadUrl(url);
        Do("run 1");
        Assert.Equal(urls, scene.server.saves.Select(s => (string)JObject.Parse(s)["url"]));
    }
}
