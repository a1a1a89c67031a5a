using System;

/// <summary>
/// The frame events, for the classes that are not behaviours.
/// </summary>
public interface IGameLoop
{
    event EventHandler UpdateEvent;
    event EventHandler LateUpdateEvent;
    event EventHandler FixedUpdateEvent;
    void Run();
    void Stop();
}
