// Stand-in for UnityEngine.Analytics: each custom event is written as one line to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string data = eventData == null ? "" : " " + string.Join(", ",
                eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Console.WriteLine("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
