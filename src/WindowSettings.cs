/// <summary>
/// A window's settings as they are saved to the server.
/// </summary>
[System.Serializable]
public class WindowSettings
{
    public string id;
    public string workspaceId;
    public float[] position;
    public string url;
    public string title;
    public string iconUrl;
    public int[] contentResolution;
}
