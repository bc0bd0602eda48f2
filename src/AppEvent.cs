/// <summary>
/// Base event that carries only a type string, fixed when it is built, which AppEventDispatcher
/// uses to route it.
/// </summary>
public class AppEvent
{
    public string Type { get; private set; }

    public AppEvent(string type)
    {
        Type = type;
    }
}
