/// <summary>
/// State of the window control header; while a window is full screen the window rules stand still.
/// </summary>
[System.Serializable]
public class ControlHeaderState
{
    public bool isFullScreen;
}
