 /*
  * Ties a window's web view to its WindowEntity. For windows tagged Window, it waits for the web
  * view to initialize, then writes each new URL into the window settings and queues a save;
  * SetWebviewActive turns clicking, hovering and scrolling on or off together.
  */
 using UnityEngine;
using Vuplex.WebView;

public class WebviewController : MonoBehaviour
{
    public int[] contentResolution;
    public WindowEntity windowEntity;
    public WebViewPrefab webViewPrefab;
    bool isWebviewActive = true;
void Awake()
{
    webViewPrefab = GetComponent<WebViewPrefab>();
    // The WindowEntity is expected on this object's grandparent.
    windowEntity = transform.parent.parent.GetComponent<WindowEntity>();
}



    async void Start()
    {
        if (windowEntity.CompareTag("Window"))
        {
        await webViewPrefab.WaitUntilInitialized();

        webViewPrefab.WebView.UrlChanged += async (sender, eventArgs) =>
        {
            Debug.Log("URL changed: " + eventArgs.Url);
            // A URL equal to the stored one does not trigger another save.
            if (eventArgs.Url != windowEntity.windowSettings.url)
            {
                windowEntity.SetWindowSettings(windowEntity, windowEntity.gameManager.initHttp.workspaces[0].Id, "", "", null, eventArgs.Url);
             await windowEntity.gameManager.persistencyManager
            .queueHttpController
            .QueueSaveRequest(windowEntity);
            }
        };
        }
    }

    public void SetWebviewActive(bool isActive)
    {
        // The cached state starts as true, so a first call with true changes nothing.
        if (isWebviewActive == isActive) return;

        webViewPrefab.ClickingEnabled = isActive;
        webViewPrefab.HoveringEnabled = isActive;
        webViewPrefab.ScrollingEnabled = isActive;
        isWebviewActive = isActive;
    }
}
