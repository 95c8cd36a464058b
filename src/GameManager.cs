using UnityEngine;

/// <summary>
/// Joins the managers on its object, so the rules reach each other and the shared state through it.
/// activeWindow mirrors the window the rules have selected.
/// </summary>
public class GameManager : MonoBehaviour
{
    public ControlHeaderState controlHeaderState = new ControlHeaderState();
    public CursorController cursorController;
    public TrackpadUtilities trackpadUtilities;
    public InitHttp initHttp;
    public PersistencyManager persistencyManager;
    public MouseWindowRules mouseWindowRules;
    public WindowEntity activeWindow;

    void Awake()
    {
        cursorController = GetComponent<CursorController>();
        trackpadUtilities = GetComponent<TrackpadUtilities>();
        initHttp = GetComponent<InitHttp>();
        persistencyManager = GetComponent<PersistencyManager>();
        mouseWindowRules = GetComponent<MouseWindowRules>();
    }
}
