// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; each custom event is
// recorded in Analytics.events, in order, for the tests to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public struct CustomEventRecord
        {
            public string name;
            public Dictionary<string, object> data;
        }

        public static readonly List<CustomEventRecord> events = new List<CustomEventRecord>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new CustomEventRecord { name = customEventName, data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData) });
            return AnalyticsResult.Ok;
        }

        internal static void Reset() { events.Clear(); }
    }
}
