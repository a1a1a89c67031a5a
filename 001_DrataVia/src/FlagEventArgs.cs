using System;
using UnityEngine;

/// <summary>
/// FlagEventArgs class.
/// </summary>
public class FlagEventArgs : EventArgs
{
    /// <summary>
    /// A single boolean payload; whoever raises the event decides its meaning.
    /// </summary>
    public bool flag;
}
