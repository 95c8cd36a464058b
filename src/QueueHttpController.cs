using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

/// <summary>
/// Sends windows' settings to the server one after another, in the order they were queued.
/// </summary>
public class QueueHttpController
{
    static readonly HttpClient client = new HttpClient();
    readonly InitHttp initHttp;
    Task lastRequest = Task.CompletedTask;

    public QueueHttpController(InitHttp initHttp)
    {
        this.initHttp = initHttp;
    }

    /// <summary>
    /// The settings are taken when queued, so later changes to the window do not alter this save.
    /// </summary>
    public Task QueueSaveRequest(WindowEntity window)
    {
        lastRequest = Send(lastRequest, JsonConvert.SerializeObject(window.windowSettings));
        return lastRequest;
    }

    async Task Send(Task previous, string settings)
    {
        // WhenAny waits for the previous save without taking on its failure.
        await Task.WhenAny(previous);
        await client.PostAsync(initHttp.serverUrl + "windows", new StringContent(settings, Encoding.UTF8, "application/json"));
    }
}
