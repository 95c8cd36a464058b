// Stand-in for the native trackpad gesture plugin (a device): the host feeds in pans and pinches, which it
// gathers only while started; each read of a pan delta hands over what was gathered since the last read.
public static class TrackpadPlugin
{
    static float panX, panY, zoom;
    public static bool isRunning { get; private set; }

    public static void StartTracking() => isRunning = true;
    public static void StopTracking() { isRunning = false; panX = panY = 0; }

    public static void Pan(float deltaX, float deltaY)
    {
        if (!isRunning) return;
        panX += deltaX;
        panY += deltaY;
    }

    public static void Pinch(float delta)
    {
        if (isRunning) zoom += delta;
    }

    public static float GetPanDeltaX() { float d = panX; panX = 0; return d; }
    public static float GetPanDeltaY() { float d = panY; panY = 0; return d; }
    public static float GetZoom() => zoom;

    internal static void Reset() { StopTracking(); zoom = 0; }
}
