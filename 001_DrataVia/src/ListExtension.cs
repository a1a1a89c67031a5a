using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    /// <summary>
    /// If list not contains object - adds it
    /// </summary>
    public static bool AddIfNew<T>(this List<T> list, T value)
    {
        // Logs the error and returns false instead of throwing.
        if (list == null)
        {
            Debug.LogError("(list == null) " + value);
            return false;
        }
        var contains = list.Contains(value);
        if (!contains) list.Add(value);

        // True only when the value was actually added.
        return !contains;
    }
}
