// Stand-in for Unity Analytics (UnityEngine.Analytics): each custom event is kept in AnalyticsEvent.Events and written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, InvalidData }

    public record CustomEventRecord(string Name, IDictionary<string, object> Data);

    public static class AnalyticsEvent
    {
        public static List<CustomEventRecord> Events = new List<CustomEventRecord>();

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                Debug.LogWarning("[Unity Analytics] custom event without a name");
                return AnalyticsResult.InvalidData;
            }
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            // Events stay in memory and in the log; the Unity call sends them to the Analytics
            // service.
            Events.Add(new CustomEventRecord(eventName, data));
            Debug.Log("[Unity Analytics] " + eventName + (data.Count > 0 ? " {" + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)) + "}" : ""));
            return AnalyticsResult.Ok;
        }
    }
}
