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

    /// <summary>
    /// Throws on an empty list.
    /// </summary>
    public static T GetFirst<T>(this List<T> self)
    {
        return self[0];
    }

    /// <summary>
    /// Removes the first item and returns it.
    /// </summary>
    public static T Pop<T>(this List<T> self)
    {
        var first = self[0];
        self.RemoveAt(0);
        return first;
    }

    /// <summary>
    /// A random item (UnityEngine.Random); throws on an empty list.
    /// </summary>
    public static T RandomElement<T>(this IList<T> self)
    {
        return self[UnityEngine.Random.Range(0, self.Count)];
    }

    /// <summary>
    /// Calls the action with each item and its index.
    /// </summary>
    public static void For<T>(this List<T> self, Action<T, int> action)
    {
        for (var i = 0; i < self.Count; i++)
        {
            action(self[i], i);
        }
    }

    public static void ForEach<T>(this T[] self, Action<T> action)
    {
        foreach (var item in self)
        {
            action(item);
        }
    }
}
