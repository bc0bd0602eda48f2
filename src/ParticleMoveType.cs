/// <summary>
/// Eight movement patterns: upward drifts, a circle, two Bezier curves, and star and triangle
/// shapes.
/// </summary>
public enum ParticleMoveType
{
    LeftUp,
    LeftUpSmall,
    RightUpSmall,
    Circle,
    BezierLeft,
    BezierRight,
    Type_Star,
    Type_Triangle
}
