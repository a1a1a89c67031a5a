// Stands in for Unity Analytics (UnityEngine.Analytics), an analytics service: it records the events it is sent
// (a test can read them) and logs them.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<(string Name, IDictionary<string, object> Data)> Events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add((customEventName, eventData));
            Debug.Log($"Analytics: {customEventName} {(eventData == null ? "" : string.Join(", ", eventData))}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return CustomEvent("transaction", new Dictionary<string, object> { ["productId"] = productId, ["amount"] = amount, ["currency"] = currency });
        }

        public static AnalyticsResult FlushEvents() => AnalyticsResult.Ok;
    }
}
