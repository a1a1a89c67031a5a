/// <summary>
/// The kind of change a tween makes: zoom, fade, move, rotate, colour, size.
/// </summary>
public enum TweenMotionType
{
    Zoom,
    Fade,
    MoveTo,
    MoveBy,
    RotateBy,
    ColorTo,
    SizeTo
}
