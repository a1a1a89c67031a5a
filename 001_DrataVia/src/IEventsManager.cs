using System;

/// <summary>
/// An event bus keyed by T.
/// </summary>
public interface IEventsManager<T>
{
    void Subscribe(T typeEvent, EventHandler<EventArgsGeneric<object[]>> method);
    void UnSubscribe(T typeEvent, EventHandler<EventArgsGeneric<object[]>> method);
    void Raise(T typeEvent, EventArgsGeneric<object[]> args);
    void Raise(T typeEvent, object[] args = null);
}
