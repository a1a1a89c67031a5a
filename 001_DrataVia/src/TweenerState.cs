/// <summary>
/// A tweener's state: waiting to start, running, or stopped.
/// </summary>
public enum TweenerState
{
    Waiting,
    Running,
    Stopped
}
