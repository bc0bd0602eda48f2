/// <summary>
/// An AppEvent that also carries a payload of type T; DispatchEventWith builds these.
/// </summary>
public class AppEvent<T> : AppEvent
{
    public T Data { get; private set; }

    public AppEvent(string type, T data) : base(type)
    {
        Data = data;
    }
}
