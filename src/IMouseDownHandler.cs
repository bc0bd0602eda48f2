/// <summary>
/// Implemented by objects that react to a mouse press.
/// </summary>
public interface IMouseDownHandler
{
    void OnMouseDownHandler();
}
