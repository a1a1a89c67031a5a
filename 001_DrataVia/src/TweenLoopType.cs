/// <summary>
/// How a tween repeats: not at all, from the start, or back and forth.
/// </summary>
public enum TweenLoopType
{
    None,
    Loop,
    PingPong
}
