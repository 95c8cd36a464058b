// Stand-in for the workspace server that InitHttp and QueueHttpController talk to: an HttpListener on 127.0.0.1
// only. GET /workspaces serves the workspaces it was started with; POST /windows stores a window's settings;
// GET /windows returns the last settings stored for each window id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class WorkspaceServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string workspaces;
    // Every settings body received, in the order it arrived.
    public readonly List<string> saves = new List<string>();
    public string Url { get; }

    public WorkspaceServer(params string[] workspaceIds)
    {
        workspaces = JsonSerializer.Serialize(workspaceIds.Select(id => new { Id = id }));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    static string Id(string settings) => JsonDocument.Parse(settings).RootElement.GetProperty("id").GetString();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            string reply = null;
            try
            {
                lock (saves)
                {
                    if (context.Request.Url.AbsolutePath == "/workspaces") reply = workspaces;
                    else if (context.Request.Url.AbsolutePath == "/windows" && context.Request.HttpMethod == "POST")
                    {
                        Id(body);
                        saves.Add(reply = body);
                    }
                    else if (context.Request.Url.AbsolutePath == "/windows")
                        reply = "[" + string.Join(",", saves.GroupBy(Id).Select(g => g.Last())) + "]";
                    else context.Response.StatusCode = 404;
                }
            }
            catch (Exception) { context.Response.StatusCode = 400; }
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(reply ?? ""));
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
