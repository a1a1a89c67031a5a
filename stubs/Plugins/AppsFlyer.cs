// Stands in for the AppsFlyer SDK (AppsFlyer), an attribution and analytics service: it records the events it is sent (AppsFlyer.TrackedEvents) and logs them; there is no install attribution here, so no conversion data comes back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>An event as it was sent; the values are a copy taken then.</summary>
    public sealed class TrackedEvent
    {
        public TrackedEvent(string name, Dictionary<string, string> values)
        {
            Name = name;
            Values = values;
        }

        public string Name { get; }
        public Dictionary<string, string> Values { get; }

        public override string ToString() => $"{Name} {{{string.Join(", ", Values.Select(p => p.Key + "=" + p.Value))}}}";
    }

    /// <summary>For tests: every event sent, in order.</summary>
    public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

    /// <summary>What the game set up.</summary>
    public static string AppID { get; private set; }
    public static bool Initialized { get; private set; }

    public static void setAppsFlyerKey(string key) { }

    public static void setAppID(string appID) => AppID = appID;

    public static void init(string devKey)
    {
        Initialized = true;
        Debug.Log($"AppsFlyer: initialized (app \"{AppID}\")");
    }

    /// <summary>Names the object that would receive conversion data; with no attribution here none is sent.</summary>
    public static void loadConversionData(string callbackObject) { }

    /// <summary>Names the object and methods that would hear in-app validation results; nothing is validated here.</summary>
    public static void createValidateInAppListener(string callbackObject, string validateInAppSuccess, string validateInAppFailure) { }

    /// <summary>An event with one value, recorded under the key "value".</summary>
    public static void trackEvent(string eventName, string eventValue) =>
        Record(new TrackedEvent(eventName, new Dictionary<string, string> { { "value", eventValue } }));

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Record(new TrackedEvent(eventName, eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues)));

    private static void Record(TrackedEvent e)
    {
        if (!Initialized) Debug.LogWarning($"AppsFlyer: \"{e.Name}\" sent before init");
        TrackedEvents.Add(e);
        Debug.Log($"AppsFlyer: event {e}");
    }
}
