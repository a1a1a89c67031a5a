/*
 * Null-checked helpers for raising delegates, so callers need no null test of their own; the
 * reverse variant runs subscribers from the last added to the first.
 */
using System;

/// <summary>
/// Extension for safe event raising.
/// </summary>
/// <remarks>Strongly typed event handler.</remarks>
static public class EventHandlerExtensions
{
    static public void SafeRaise(this EventHandler handler, object sender, EventArgs e)
    {
        if (handler != null)
            handler(sender, e);
    }

    static public void SafeRaise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e)
      where TEventArgs : EventArgs
    {
        if (handler != null)
            handler(sender, e);
    }

    /// <summary>
    /// Walks the invocation list backwards and calls each delegate through DynamicInvoke, so later
    /// subscribers run before earlier ones.
    /// </summary>
    static public void SafeRevertRaise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e)
      where TEventArgs : EventArgs
    {
        if (handler != null)
            for (var i = handler.GetInvocationList().Length - 1; i >= 0; i--)
                handler.GetInvocationList()[i].DynamicInvoke(sender, e);
    }
}
