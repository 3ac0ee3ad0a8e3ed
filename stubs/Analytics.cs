// Stand-in for Unity Analytics (UnityEngine.Analytics) and the Facebook SDK's app events (Facebook.Unity): each
// event is recorded in a static list (newest last) and logged as one line with its name and values. Nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        // Every custom event sent: its name and its values.
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData);
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, data));
            Debug.Log("Analytics event " + customEventName + EventText.Values(data));
            return AnalyticsResult.Ok;
        }
    }

    internal static class EventText
    {
        // ": key=value, ..." or nothing when there are no values.
        internal static string Values(ICollection<KeyValuePair<string, object>> values)
        {
            if (values.Count == 0)
                return string.Empty;
            return ": " + string.Join(", ",
                values.Select(v => v.Key + "=" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        // Every app event logged: its name and its values (the value to sum as "_valueToSum", a purchase's
        // currency as "fb_currency", a purchase under the name "fb_mobile_purchase").
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> events =
            new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null,
            Dictionary<string, object> parameters = null)
        {
            var data = new Dictionary<string, object>();
            if (valueToSum.HasValue)
                data["_valueToSum"] = valueToSum.Value;
            Add(logEvent, data, parameters);
        }

        public static void LogPurchase(float logPurchase, string currency = null,
            Dictionary<string, object> parameters = null)
        {
            var data = new Dictionary<string, object>();
            data["_valueToSum"] = logPurchase;
            data["fb_currency"] = currency ?? "USD";
            Add("fb_mobile_purchase", data, parameters);
        }

        private static void Add(string name, Dictionary<string, object> data, Dictionary<string, object> parameters)
        {
            if (parameters != null)
                foreach (var parameter in parameters)
                    data[parameter.Key] = parameter.Value;
            events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, data));
            Debug.Log("FB app event " + name + EventText.Values(data));
        }
    }
}
