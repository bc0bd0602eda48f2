/// <summary>
/// Four animation styles: scale, shake, both combined, or rotate.
/// </summary>
public enum OpeningClueAnim
{
    Scale,
    Shake,
    Scale_Shake,
    Rotate
}
