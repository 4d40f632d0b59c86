// Stand-in for the Unity Analytics service (UnityEngine.Analytics): nothing leaves the machine. Accepted events
// are kept in Analytics.Events, where the host and tests read them.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok, TooManyItems, InvalidData
    }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>Refuses an empty name, and more than 10 parameters.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
                return AnalyticsResult.InvalidData;
            if (eventData != null && eventData.Count > 10)
                return AnalyticsResult.TooManyItems;
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
