/*
 * Routes game events by EventLogic key to lists of handlers: Subscribe appends to a list created
 * on first use, UnSubscribe removes one entry, and Raise calls a key's handlers with this manager
 * as sender, from the last subscribed to the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventsManager : IEventsManager<EventLogic>
{
    public static EventArgsGeneric<object[]> Empty = new EventArgsGeneric<object[]>(null);

    private Dictionary<EventLogic, List<EventHandler<EventArgsGeneric<object[]>>>> _methods = new Dictionary<EventLogic, List<EventHandler<EventArgsGeneric<object[]>>>>();

    public void Subscribe(EventLogic typeEvent, EventHandler<EventArgsGeneric<object[]>> method)
    {
        if (!_methods.ContainsKey(typeEvent))
        {
            _methods.Add(typeEvent, new List<EventHandler<EventArgsGeneric<object[]>>>());
        }

        // A plain list, so subscribing the same handler twice makes it run twice per raise.
        _methods[typeEvent].Add(method);
    }

    public void UnSubscribe(EventLogic typeEvent, EventHandler<EventArgsGeneric<object[]>> method)
    {
        if (_methods.ContainsKey(typeEvent))
        {
            _methods[typeEvent].Remove(method);
        }
    }

    public void Raise(EventLogic typeEvent, EventArgsGeneric<object[]> args)
    {
        if (_methods.ContainsKey(typeEvent))
        {
            SafeRaise(typeEvent, args);
        }
    }

    public void Raise(EventLogic typeEvent, object[] args = null)
    {
        if (_methods.ContainsKey(typeEvent))
        {
            var arg = new EventArgsGeneric<object[]>(args);
            Raise(typeEvent, arg);
        }
    }

    private void SafeRaise(EventLogic typeEvent, EventArgsGeneric<object[]> args)
    {
        var list = _methods[typeEvent];
        // Counting down lets a handler unsubscribe itself while being called without skipping the
        // handlers still to run.
        for (int i = list.Count - 1; i >= 0; i--)
            list[i](this, args);
    }
}
