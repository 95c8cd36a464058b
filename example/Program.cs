// The example host: does the engine's part and no more. It builds the scene as the engine would load it, starts
// the workspace server stand-in, then reads device input from standard input, one command a line, and runs
// frames for each; "show" prints what a person would see.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using Vuplex.WebView;

/// <summary>
/// Builds the scene in its constructor and owns the workspace server; Dispose passes only to the
/// server, while the engine objects stay registered in EngineLoop until its next Clear.
/// </summary>
public class DesktopScene : IDisposable
{
    /// <summary>
    /// The two ids match the names of the two workspace objects built below; as a field initializer
    /// the server exists before the constructor body reads server.Url.
    /// </summary>
    public readonly WorkspaceServer server = new WorkspaceServer("home", "portal");
    public readonly GameManager gameManager;
    public readonly CameraController cameraController;
    public readonly WorkspaceController workspaceController;
    public readonly GameObject homeWorkspace, portalWorkspace;
    public readonly PortalEntity portal;
    public readonly WindowEntity[] windows;

    public DesktopScene()
    {
        // Clearing first matters because FindFirstObjectByType searches every component EngineLoop
        // holds, so a GameManager left from an earlier scene would be found ahead of this one.
        EngineLoop.Clear();
        GameObject player = new GameObject("Player") { tag = "Player" };
        // Awake of components added here does not run until the first frame, so CameraController
        // sees the camera added just below.
        cameraController = player.AddComponent<CameraController>();
        // The player's 1×1×1 box is what the frame loop tests against the teleporter triggers for
        // enter and exit messages.
        player.AddComponent<BoxCollider>();
        // Must stay the player's first child, since CameraController takes child 0 as its camera.
        Part("Main Camera", player, Vector3.zero).AddComponent<Camera>();

        GameObject manager = new GameObject("GameManager");
        manager.AddComponent<TrackpadUtilities>();
        // GameManager's Awake fetches its sibling managers with GetComponent in the first frame,
        // after every component on this object is added, so their order here does not matter.
        gameManager = manager.AddComponent<GameManager>();
        // Ten images, indices 0 to 9; an index outside that range makes SetCursorImage throw, and
        // these names are what Show prints for the current cursor.
        manager.AddComponent<CursorController>().cursorImages =
            Enumerable.Range(0, 10).Select(i => new Texture2D(32, 32) { name = "cursor " + i }).ToArray();
        // Requests append their path straight onto this address, as in Url + "workspaces" at start
        // and Url + "windows" for saves and for Show.
        manager.AddComponent<InitHttp>().serverUrl = server.Url;
        manager.AddComponent<PersistencyManager>();
        workspaceController = manager.AddComponent<WorkspaceController>();
        manager.AddComponent<MouseWindowRules>();
        manager.AddComponent<TrackpadWindowRules>();

        homeWorkspace = Workspace("home", Vector3.zero);
        portalWorkspace = Workspace("portal", new Vector3(0, 0, 1000));
        workspaceController.currentWorkspace = homeWorkspace;
        // Show prints windows in this order, and "navigate" picks one by its object name, "w1" or
        // "w2".
        windows = new[]
        {
            Window("w1", new Vector3(-20, 0, 50), "https://example.com/one"),
            Window("w2", new Vector3(20, 0, 50), "https://example.com/two"),
        };

        // The portal stands a little off the camera's axis, so the camera enters it with an offset.
        GameObject portalObject = Part("Portal", homeWorkspace, new Vector3(2, 0, 150));
        // portal must be assigned before the Teleporter calls below, which copy it into each
        // PortalTeleporter.
        portal = portalObject.AddComponent<PortalEntity>();
        portal.portalWorkspace = portalWorkspace;
        portal.previousWorkspace = homeWorkspace;
        portal.portalRenderer = Part("Surface", portalObject, Vector3.zero).AddComponent<MeshRenderer>();
        // The portal camera sits at the portal workspace's origin, (0, 0, 1000) in world space.
        GameObject viewer = Part("Portal Camera", portalWorkspace, Vector3.zero);
        portal.portalCamera = viewer.AddComponent<Camera>();
        PortalCamera portalCamera = viewer.AddComponent<PortalCamera>();
        portalCamera.portal = portalWorkspace.transform;
        portalCamera.otherPortal = portalObject.transform;
        // The field is private, so it is set by reflection; if it is renamed, GetField returns
        // null and SetValue throws, stopping the scene build.
        typeof(PortalCamera).GetField("portalEntity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(portalCamera, portal);
        // In world space the enter box is centred on the portal at (2, 0, 150) and spans z 130 to
        // 170; its receiver is the portal workspace's origin, (0, 0, 1000).
        portal.portalEnterCollider = Teleporter("Enter", portalObject, Vector3.zero, Vector3.back, Part("Enter Receiver", portalWorkspace, Vector3.zero));
        // The exit box sits at (0, 0, 970), spanning z 950 to 990; its receiver is at (0, 0, 100)
        // in the home workspace, short of the enter box.
        portal.portalExitCollider = Teleporter("Exit", portalWorkspace, new Vector3(0, 0, -30), Vector3.forward, Part("Exit Receiver", homeWorkspace, new Vector3(0, 0, 100)));
        portalObject.AddComponent<PortalTextureSetup>();

        // The first second passes while the scene loads.
        EngineLoop.RunFrames(50);
    }

    /// <summary>
    /// The parent is set first, then localPosition relative to it: a part at (0, 11, 0) under a
    /// frame at (-20, 0, 50) ends at (-20, 11, 50). A new layer name is registered by NameToLayer;
    /// a size adds a box collider of that size.
    /// </summary>
    static GameObject Part(string name, GameObject parent, Vector3 localPosition, Vector3? size = null, string layer = "Default")
    {
        GameObject part = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        part.transform.parent = parent?.transform;
        part.transform.localPosition = localPosition;
        if (size != null) part.AddComponent<BoxCollider>().size = size.Value;
        return part;
    }

    static GameObject Workspace(string name, Vector3 position)
    {
        GameObject workspace = Part(name, null, position);
        workspace.tag = "Workspace";
        workspace.AddComponent<WorkspaceEntity>();
        return workspace;
    }

    // A window: header and borders on the Header layer; the page, as the web view nests it, on the Webview layer.
    WindowEntity Window(string name, Vector3 position, string url)
    {
        // The frame box, 30 by 22 by 1 and centred on the window, is the collider Show reports as
        // on or off.
        GameObject frame = Part(name, homeWorkspace, position, new Vector3(30, 22, 1));
        frame.tag = "Window";
        WindowEntity window = frame.AddComponent<WindowEntity>();
        window.rb = frame.AddComponent<Rigidbody>();
        window.boxCollider = frame.GetComponent<BoxCollider>();
        window.workspaceEntity = homeWorkspace.GetComponent<WorkspaceEntity>();
        // The object name doubles as the window's id in the settings the save queue serialises.
        window.windowSettings.id = name;
        window.windowSettings.url = url;
        GameObject header = Part("Header", frame, new Vector3(0, 11, 0), new Vector3(30, 2, 0.5f), "Header");
        header.tag = "Header";
        // HeaderUi colours this renderer and Show reads its colour back, so it must exist.
        header.AddComponent<MeshRenderer>();
        window.headerEntity = header.AddComponent<HeaderEntity>();
        window.headerEntity.headerUi = header.AddComponent<HeaderUi>();
        GameObject page = Part("Webview", Part("Content", frame, Vector3.zero), Vector3.zero);
        page.AddComponent<WebViewPrefab>();
        window.webviewController = page.AddComponent<WebviewController>();
        // The page's hit area, 30 by 20, centred on the frame on the Webview layer, two levels
        // under the page object.
        Part("View", Part("Resizer", page, Vector3.zero), Vector3.zero, new Vector3(30, 20, 0.5f), "Webview");
        // Each border is 1 wide at x ±15.5, so it spans 15 to 16 on its side, just outside the
        // 30-wide page.
        window.borders = new[]
        {
            Part("Left Border", frame, new Vector3(-15.5f, 0, 0), new Vector3(1, 22, 0.5f), "Header"),
            Part("Right Border", frame, new Vector3(15.5f, 0, 0), new Vector3(1, 22, 0.5f), "Header"),
        };
        GameObject controls = Part("Controls", frame, new Vector3(0, 11, 0));
        window.controlWindow = controls.AddComponent<ControlWindow>();
        ControlWindowUi buttons = window.controlWindow.controlWindowUi = controls.AddComponent<ControlWindowUi>();
        buttons.selectedButtons = Part("Selected Buttons", controls, Vector3.zero);
        // Hidden at start, so Show reports default buttons until a window is selected.
        buttons.selectedButtons.SetActive(false);
        buttons.defaultButtons = Part("Default Buttons", controls, Vector3.zero);
        return window;
    }

    // A trigger 40 deep; up points to the side the player crosses to.
    GameObject Teleporter(string name, GameObject parent, Vector3 localPosition, Vector3 up, GameObject receiver)
    {
        // Transforms have no rotation, so setting up below turns nothing: the box stays
        // axis-aligned, 40 deep along z.
        GameObject trigger = Part(name, parent, localPosition, new Vector3(20, 20, 40));
        trigger.transform.up = up;
        PortalTeleporter teleporter = trigger.AddComponent<PortalTeleporter>();
        teleporter.portalEntity = portal;
        teleporter.reciever = receiver.transform;
        return trigger;
    }

    // Runs one command line; returns what it prints, or null.
    public string Run(string line)
    {
        // A blank line gives no words, so FirstOrDefault yields null and Run returns at once. A
        // missing argument throws IndexOutOfRangeException and a bad number FormatException;
        // neither is caught here or in Main.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // Read from Mouse.current, which EngineLoop.Clear replaces each time a scene is built.
        ButtonControl button = Mouse.current.leftButton;
        switch (words.FirstOrDefault())
        {
            case null: return null;
            case "move": Input.mousePosition = new Vector3(Number(1), Number(2), 0); break;
            case "press": button.Press(); break;
            case "release": button.Release(); break;
            // Press and release land in separate frames: one frame runs held, then the usual frame
            // after release, two frames or 0.04 s in all.
            case "click": button.Press(); EngineLoop.RunFrames(1); button.Release(); break;
            case "wheel": Mouse.current.Scroll(new Vector2(0, Number(1))); break;
            case "escape": Keyboard.current.escapeKey.Press(); EngineLoop.RunFrames(1); Keyboard.current.escapeKey.Release(); break;
            case "mode": cameraController.inputState = words[1] == "trackpad" ? InputState.Trackpad : InputState.Mouse; break;
            // The plugin keeps pans and pinches only while tracking is started, so before then
            // these do nothing.
            case "pan": TrackpadPlugin.Pan(Number(1), Number(2)); break;
            case "pinch": TrackpadPlugin.Pinch(Number(1)); break;
            // First throws InvalidOperationException when no window has the given name.
            case "navigate": windows.First(w => w.name == words[1]).webviewController.webViewPrefab.WebView.LoadUrl(words[2]); break;
            // The count is truncated, so "run 2.9" runs 2 frames, and it returns before the
            // trailing frame; "run 50" is one second at 0.02 s a frame.
            case "run": EngineLoop.RunFrames((int)Number(1)); return null;
            case "show": return Show();
            // Lines starting with # are skipped as comments; the message ends in a newline because
            // Main writes output without adding one.
            default: return words[0].StartsWith("#") ? null : $"unknown command: {line}\n";
        }
        // Every other command is followed by exactly one frame so its input is seen.
        EngineLoop.RunFrames(1);
        return null;
    }

    string Show()
    {
        var text = new StringBuilder();
        foreach (WindowEntity w in windows)
        {
            // A window counts as selected only when its header colour equals selectedColor
            // exactly, field by field.
            bool selected = w.headerEntity.GetComponent<MeshRenderer>().material.color.Equals(w.headerEntity.headerUi.selectedColor);
            text.AppendLine($"window {w.name} at {w.transform.position}: {(selected ? "selected" : "not selected")}, " +
                $"page input {(w.webviewController.webViewPrefab.ClickingEnabled ? "on" : "off")}, " +
                $"{(w.controlWindow.controlWindowUi.selectedButtons.activeSelf ? "selected" : "default")} buttons, " +
                $"colliders {(w.boxCollider.enabled ? "on" : "off")}");
        }
        text.AppendLine($"camera at {cameraController.transform.position}, {cameraController.zoomState}, workspace {workspaceController.currentWorkspace.name}");
        // No cursor image set since the scene was built reads as "default".
        text.AppendLine($"cursor {Cursor.current?.name ?? "default"}, trackpad plugin {(TrackpadPlugin.isRunning ? "running" : "stopped")}");
        Texture shown = portal.portalRenderer.material.mainTexture;
        // The surface counts as showing the render texture only when it is the very object the
        // portal camera draws into.
        text.AppendLine($"portal camera at {portal.portalCamera.transform.position}, surface shows " +
            (shown == portal.portalCamera.targetTexture ? $"its {shown?.width}x{shown?.height} render texture" : "no render texture"));
        // Result blocks until the server answers, so no frame runs while the windows list is
        // fetched.
        using (var client = new HttpClient())
            text.AppendLine("server holds " + client.GetStringAsync(server.Url + "windows").Result);
        return text.ToString();
    }

    public void Dispose() => server.Dispose();
}

public static class Program
{
    public static void Main()
    {
        using var scene = new DesktopScene();
        string line;
        // Runs until standard input ends; a null from Run prints nothing.
        while ((line = Console.ReadLine()) != null)
            Console.Write(scene.Run(line));
    }
}
