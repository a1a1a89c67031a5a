/*
 * Every Event overload ends in a CustomEvent call to Unity Analytics; the overloads with names and
 * values first build a parameter dictionary. Init does no setup and returns the same object.
 */
using System.Collections.Generic;
using UnityAnalyticsService = UnityEngine.Analytics.Analytics;

namespace DrataVia
{
    /// <summary>
    /// Sends events and purchases to Unity Analytics.
    /// </summary>
    public class UnityAnalytics : BaseObj, IAnalytics
    {
        public IAnalytics Init()
        {
            return this;
        }

        public void Event(string eventName)
        {
            UnityAnalyticsService.CustomEvent(eventName);
        }

        public void Event(string eventName, string param)
        {
            // A single value goes under the fixed key "param".
            Event(eventName, new Dictionary<string, object> { ["param"] = param });
        }

        public void Event(string eventName, string pName, string pValue)
        {
            Event(eventName, new Dictionary<string, object> { [pName] = pValue });
        }

        /// <summary>
        /// The values are name and value in turn.
        /// </summary>
        public void Event(string eventName, params string[] values)
        {
            // With one or two strings after the name, C# picks the fixed overloads above, so this
            // one serves three or more. An odd last string is dropped, so "a","1","b" gives {a:
            // 1}, and a repeated name keeps its last value.
            var parameters = new Dictionary<string, object>();
            for (var i = 0; i + 1 < values.Length; i += 2)
            {
                parameters[values[i]] = values[i + 1];
            }
            Event(eventName, parameters);
        }

        public void Event(string eventName, Dictionary<string, object> parameters)
        {
            UnityAnalyticsService.CustomEvent(eventName, parameters);
        }

        public void Purchase(string currency, string revenue)
        {
            // decimal.Parse uses the current culture, so "1,99" and "1.99" read differently by
            // device locale, and a non-number throws FormatException. Every transaction has the
            // product id "purchase".
            UnityAnalyticsService.Transaction("purchase", decimal.Parse(revenue), currency);
        }

        public void ForceSend()
        {
            // Asks Unity Analytics to send its buffered events now.
            UnityAnalyticsService.FlushEvents();
        }
    }
}
