// Stand-in for Unity Analytics: events are recorded and printed, never sent; the privacy page address comes from a setting.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    public static class Analytics
    {
        internal static readonly List<(string name, IDictionary<string, object> data)> sent = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, new Dictionary<string, object>());

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            sent.Add((customEventName, eventData));
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("Analytics: " + customEventName + " {" + values + "}");
            // Always Ok here; Unity's CustomEvent can also report results such as
            // AnalyticsDisabled or TooManyItems.
            return AnalyticsResult.Ok;
        }
    }

    public static class DataPrivacy
    {
        // The address comes from the UNITY_PRIVACY_URL setting; with none the failure callback is called.
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            string url = Environment.GetEnvironmentVariable("UNITY_PRIVACY_URL");
            if (string.IsNullOrEmpty(url)) failure?.Invoke("No privacy page address is set.");
            else success?.Invoke(url);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            // Runs in every build; Unity's Assert methods are conditional on UNITY_ASSERTIONS and
            // are compiled out without it.
            if (!condition) throw new AssertionException("Assertion failed. Value was False", message);
        }
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }
}
