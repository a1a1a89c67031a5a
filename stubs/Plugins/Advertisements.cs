// Stands in for Unity Ads (UnityEngine.Advertisements), an ad service: once initialized an ad is ready, and one that is shown ends on a later frame, watched to the end unless a test says otherwise.
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    /// <summary>How a shown advertisement ended.</summary>
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        /// <summary>Called with how the ad ended.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>For tests: how the ads shown from now on end (Finished unless set).</summary>
        public static ShowResult TestNextResult { get; set; } = ShowResult.Finished;

        /// <summary>For tests: the placements shown, in order (null for the default one).</summary>
        public static readonly List<string> ShownPlacements = new List<string>();

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log($"Advertisement: initialized for game \"{gameId}\"{(testMode ? " in test mode" : "")}");
        }

        /// <summary>An ad is ready once the service is initialized.</summary>
        public static bool IsReady() => isInitialized;
        public static bool IsReady(string placementId) => isInitialized;

        /// <summary>Shows the ad; it ends on a later frame and the options' callback hears how. Before Initialize it fails.</summary>
        public static void Show(string placementId = null, ShowOptions options = null)
        {
            var callback = options?.resultCallback;
            var result = isInitialized ? TestNextResult : ShowResult.Failed;
            if (isInitialized) ShownPlacements.Add(placementId);
            Debug.Log($"Advertisement: showing \"{placementId}\"");
            Engine.Later(() =>
            {
                Debug.Log($"Advertisement: \"{placementId}\" ended {result}");
                callback?.Invoke(result);
            });
        }
    }
}
