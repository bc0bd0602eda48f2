/// <summary>
/// Holds the level for one play session; the level is fixed when the session is constructed.
/// </summary>
public class ChristmasGameSession {

    public ChristmasGameSession(ChristmasGameLevel level) {
        RawLevel = level;
    }

    public ChristmasGameLevel RawLevel { get; private set; }
}
