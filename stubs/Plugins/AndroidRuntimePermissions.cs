// Stands in for the Android runtime permissions plug-in (AndroidRuntimePermissions), a device service: a permission is Granted unless a test's own call sets another answer.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidRuntimePermissions
{
    public enum Permission { Denied, Granted, ShouldAsk }

    private static readonly Dictionary<string, Permission> States = new Dictionary<string, Permission>();

    /// <summary>For tests: the answer the user gives when a permission is requested (Granted unless set).</summary>
    public static Permission TestRequestAnswer { get; set; } = Permission.Granted;

    /// <summary>For tests: the permissions requested, in order.</summary>
    public static readonly List<string> Requested = new List<string>();

    /// <summary>For tests: how many times the app's settings were opened.</summary>
    public static int SettingsOpened { get; private set; }

    public static Permission CheckPermission(string permission) =>
        States.TryGetValue(permission ?? throw new ArgumentNullException(nameof(permission)), out var state) ? state : Permission.Granted;

    /// <summary>Asks the user for a permission not yet granted; the answer (TestRequestAnswer) becomes its state.</summary>
    public static Permission RequestPermission(string permission)
    {
        Requested.Add(permission);
        var state = CheckPermission(permission);
        if (state != Permission.Granted) States[permission] = state = TestRequestAnswer;
        Debug.Log($"AndroidRuntimePermissions: \"{permission}\" requested: {state}");
        return state;
    }

    public static void OpenSettings()
    {
        SettingsOpened++;
        Debug.Log("AndroidRuntimePermissions: settings opened");
    }
}
