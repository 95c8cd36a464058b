/*
 * Builds a fresh DesktopScene per test, disposed after it, and adds shorthands to run command
 * lines, turn world points into move commands, read the latest saved settings and compare vectors
 * within 0.1.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the example's scene with the example's commands.
public abstract class SceneTest : IDisposable
{
    protected readonly DesktopScene scene = new DesktopScene();
    protected WindowEntity W1 => scene.windows[0];
    protected WindowEntity W2 => scene.windows[1];
    protected CameraController Player => scene.cameraController;
    protected GameObject Current => scene.workspaceController.currentWorkspace;

    protected void Do(params string[] lines)
    {
        foreach (string line in lines) scene.Run(line);
    }

    protected string MoveTo(Vector3 point)
    {
        Vector3 viewport = Player.mainCamera.WorldToViewportPoint(point);
        // Invariant formatting keeps a dot as decimal separator; a viewport point of (0.5,0.25) on
        // 1920x1080 gives "move 960 270".
        return FormattableString.Invariant($"move {viewport.x * Screen.width} {viewport.y * Screen.height}");
    }

    /// <summary>
    /// Aims 11 units above the window centre, shifted sideways by offsetX.
    /// </summary>
    protected string Header(WindowEntity window, float offsetX = 0) => MoveTo(window.transform.position + new Vector3(offsetX, 11, 0));

    /// <summary>
    /// Returns the last settings saved for that id, or null when none arrived.
    /// </summary>
    protected JObject Saved(string id) => scene.server.saves.Select(JObject.Parse).LastOrDefault(s => (string)s["id"] == id);

    protected static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.1f, $"{expected} != {actual}");

    public void Dispose() => scene.Dispose();
}
