using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Loads the workspaces from the server at start. serverUrl is the server's address for every request.
/// </summary>
public class InitHttp : MonoBehaviour
{
    public string serverUrl;
    public List<Workspace> workspaces = new List<Workspace>();

    async void Start()
    {
        using (HttpClient client = new HttpClient())
        {
            workspaces = JsonConvert.DeserializeObject<List<Workspace>>(await client.GetStringAsync(serverUrl + "workspaces"));
        }
    }
}
