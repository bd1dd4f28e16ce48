// Stand-in for Unity Analytics (UnityEngine.Analytics): each custom event is logged as one line.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            StringBuilder line = new StringBuilder("[analytics] ").Append(customEventName);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> entry in eventData)
                {
                    line.Append(' ').Append(entry.Key).Append('=').Append(entry.Value);
                }
            }
            // Only logs the event; Unity Analytics would queue it for sending to its service.
            Debug.Log(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
