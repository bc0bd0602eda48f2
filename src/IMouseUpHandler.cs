/// <summary>
/// Implemented by objects that react to a mouse release.
/// </summary>
public interface IMouseUpHandler
{
    void OnMouseUpHandler();
}
