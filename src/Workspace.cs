/// <summary>
/// A workspace as the server lists it.
/// </summary>
public class Workspace
{
    public string Id;
}
