// Stands in for Yandex AppMetrica (AppMetrica, YandexAppMetrica* profile attributes), an analytics service: it records the events and user profiles it is sent (AppMetrica.Instance.ReportedEvents, ...) and logs them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>The analytics client. Instance is always there: it records what it is sent.</summary>
public class AppMetrica
{
    /// <summary>An event as it was reported; the parameters are a copy taken then.</summary>
    public sealed class ReportedEvent
    {
        public ReportedEvent(string name, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        /// <summary>Null for an event reported without parameters.</summary>
        public Dictionary<string, object> Parameters { get; }

        public override string ToString() =>
            Parameters == null ? Name : $"{Name} {{{string.Join(", ", Parameters.Select(p => p.Key + "=" + Describe(p.Value)))}}}";

        private static string Describe(object value) =>
            value is IDictionary<string, object> nested ? "{" + string.Join(", ", nested.Select(p => p.Key + "=" + Describe(p.Value))) + "}"
            : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static AppMetrica Instance { get; } = new AppMetrica();

    private AppMetrica() { }

    /// <summary>For tests: every event reported, in order.</summary>
    public readonly List<ReportedEvent> ReportedEvents = new List<ReportedEvent>();

    /// <summary>For tests: how many events had been reported at the last SendEventsBuffer.</summary>
    public int SentEventCount { get; private set; }

    /// <summary>For tests: each user profile reported, as the attribute values it held then (later updates win).</summary>
    public readonly List<Dictionary<string, object>> ReportedUserProfiles = new List<Dictionary<string, object>>();

    public void ReportEvent(string message) => Record(new ReportedEvent(message, null));

    public void ReportEvent(string message, IDictionary<string, object> parameters) =>
        Record(new ReportedEvent(message, parameters == null ? null : new Dictionary<string, object>(parameters)));

    public void SendEventsBuffer()
    {
        SentEventCount = ReportedEvents.Count;
        Debug.Log($"AppMetrica: events sent ({SentEventCount} in all)");
    }

    public void SetUserProfileID(string userProfileID)
    {
        Debug.Log($"AppMetrica: user profile id \"{userProfileID}\"");
    }

    public void ReportUserProfile(YandexAppMetricaUserProfile profile)
    {
        if (profile == null) throw new ArgumentNullException(nameof(profile));
        var values = new Dictionary<string, object>();
        foreach (var update in profile.GetUserProfileUpdates()) values[update.Key] = update.Value;
        ReportedUserProfiles.Add(values);
        Debug.Log($"AppMetrica: user profile {{{string.Join(", ", values.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)))}}}");
    }

    private void Record(ReportedEvent e)
    {
        ReportedEvents.Add(e);
        Debug.Log($"AppMetrica: event {e}");
    }
}

/// <summary>A change of one profile attribute.</summary>
public sealed class YandexAppMetricaUserProfileUpdate
{
    internal YandexAppMetricaUserProfileUpdate(string key, object value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; }
    public object Value { get; }
}

/// <summary>The updates applied to the user's profile, kept in the order applied.</summary>
public class YandexAppMetricaUserProfile
{
    private readonly List<YandexAppMetricaUserProfileUpdate> _updates = new List<YandexAppMetricaUserProfileUpdate>();

    public YandexAppMetricaUserProfile Apply(YandexAppMetricaUserProfileUpdate update)
    {
        if (update == null) throw new ArgumentNullException(nameof(update));
        _updates.Add(update);
        return this;
    }

    public List<YandexAppMetricaUserProfileUpdate> GetUserProfileUpdates() => _updates;
}

/// <summary>The user's name.</summary>
public class YandexAppMetricaNameAttribute
{
    public YandexAppMetricaUserProfileUpdate WithValue(string value) => new YandexAppMetricaUserProfileUpdate("name", value);
}

public class YandexAppMetricaStringAttribute
{
    private readonly string _key;
    public YandexAppMetricaStringAttribute(string key) { _key = key; }
    public YandexAppMetricaUserProfileUpdate WithValue(string value) => new YandexAppMetricaUserProfileUpdate(_key, value);
}

public class YandexAppMetricaNumberAttribute
{
    private readonly string _key;
    public YandexAppMetricaNumberAttribute(string key) { _key = key; }
    public YandexAppMetricaUserProfileUpdate WithValue(double value) => new YandexAppMetricaUserProfileUpdate(_key, value);
}

public class YandexAppMetricaBooleanAttribute
{
    private readonly string _key;
    public YandexAppMetricaBooleanAttribute(string key) { _key = key; }
    public YandexAppMetricaUserProfileUpdate WithValue(bool value) => new YandexAppMetricaUserProfileUpdate(_key, value);
}

/// <summary>A number changed by deltas. The game only makes one (paid_total) and changes nothing through it.</summary>
public class YandexAppMetricaCounterAttribute
{
    public YandexAppMetricaCounterAttribute(string key) { Key = key; }
    public string Key { get; }
}
