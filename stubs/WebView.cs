// Stand-in for the Vuplex web view (Vuplex.WebView): a page that knows only its address; the host makes it
// navigate with LoadUrl, and the prefab raises UrlChanged for each navigation in its next Update, on the loop.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class UrlChangedEventArgs : EventArgs
    {
        public string Url;
    }

    public interface IWebView
    {
        string Url { get; }
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        void LoadUrl(string url);
    }

    public class WebViewPrefab : MonoBehaviour
    {
        public bool ClickingEnabled = true, HoveringEnabled = true, ScrollingEnabled = true;
        public IWebView WebView { get; } = new Page();
        public Task WaitUntilInitialized() => Task.CompletedTask;
        void Update() => ((Page)WebView).Report();

        class Page : IWebView
        {
            readonly Queue<string> navigations = new Queue<string>();
            public string Url { get; private set; }
            public event EventHandler<UrlChangedEventArgs> UrlChanged;
            public void LoadUrl(string url) => navigations.Enqueue(url);

            internal void Report()
            {
                while (navigations.TryDequeue(out string url))
                    UrlChanged?.Invoke(this, new UrlChangedEventArgs { Url = Url = url });
            }
        }
    }
}
