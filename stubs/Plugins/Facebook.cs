// Stands in for the Facebook SDK (Facebook.Unity), an analytics service here: it initializes on a later frame and records the app events it is sent (FB.LoggedEvents), logging each.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>Standard event names.</summary>
    public static class AppEventName
    {
        public const string CompletedTutorial = "fb_mobile_tutorial_completion";
        public const string Purchased = "fb_mobile_purchase";
    }

    /// <summary>Standard event parameter names.</summary>
    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string Currency = "fb_currency";
        public const string Level = "fb_level";
        public const string Success = "fb_success";
    }

    public static class FB
    {
        /// <summary>An app event as it was sent.</summary>
        public sealed class LoggedEvent
        {
            public LoggedEvent(string name, float? valueToSum, Dictionary<string, object> parameters)
            {
                Name = name;
                ValueToSum = valueToSum;
                Parameters = parameters;
            }

            public string Name { get; }
            public float? ValueToSum { get; }
            public Dictionary<string, object> Parameters { get; }

            public override string ToString() =>
                $"{Name}{(ValueToSum.HasValue ? " " + ValueToSum.Value.ToString(CultureInfo.InvariantCulture) : "")} {{{string.Join(", ", Parameters)}}}";
        }

        /// <summary>For tests: every app event sent after initialization (purchases as AppEventName.Purchased), in order.</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        /// <summary>For tests: how many times the app was reported activated.</summary>
        public static int Activations { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Initializes on a later frame, then calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.Later(() =>
            {
                IsInitialized = true;
                Debug.Log("FB: initialized");
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            if (!Ready("ActivateApp")) return;
            Activations++;
            Debug.Log("FB: app activated");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!Ready(logEvent)) return;
            Record(new LoggedEvent(logEvent, valueToSum, Copy(parameters)));
        }

        public static void LogPurchase(decimal logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            if (!Ready(AppEventName.Purchased)) return;
            var all = Copy(parameters);
            all[AppEventParameterName.Currency] = currency;
            Record(new LoggedEvent(AppEventName.Purchased, (float)logPurchase, all));
        }

        private static bool Ready(string what)
        {
            if (IsInitialized) return true;
            Debug.LogError($"FB: \"{what}\" before FB.Init completed: not sent");
            return false;
        }

        private static Dictionary<string, object> Copy(Dictionary<string, object> parameters) =>
            parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);

        private static void Record(LoggedEvent e)
        {
            LoggedEvents.Add(e);
            Debug.Log($"FB: event {e}");
        }
    }
}
