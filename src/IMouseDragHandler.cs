/// <summary>
/// Implemented by objects that react to a mouse drag.
/// </summary>
public interface IMouseDragHandler
{
    void OnMouseDragHandler();
}
