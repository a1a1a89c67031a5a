/*
 * Raise passes name, path and arguments to RaiseEvent, whose empty default handler keeps it
 * non-null.
 */
using System;

namespace Warship.Models.Event
{
  public class EventSource
  {
    public event Action<DataPath, string, object[]> RaiseEvent = (p, r, s) => { };

    public void Raise(string eventName, DataPath path, params object[] args)
    {
      RaiseEvent(path, eventName, args);
    }
  }
}
