// Stand-in for Unity Analytics (UnityEngine.Analytics, RemoteSettings; the Unity service is not available here): nothing
// leaves the machine. Analytics records what it was sent in Analytics.Sent, where a host or test reads it; RemoteSettings
// answers the values the host set with RemoteSettings.Set, else the caller's default; DataPrivacy has no service to ask
// and reports failure.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public enum Gender
    {
        Male,
        Female,
        Unknown
    }

    public static class Analytics
    {
        /// <summary>Not a Unity member: what was sent, in order, as (kind, name, parameters).</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Sent = new List<KeyValuePair<string, Dictionary<string, object>>>();

        static Analytics()
        {
            EngineLoop.ResetHooks += () => Sent.Clear();
        }

        private static AnalyticsResult Record(string name, Dictionary<string, object> data)
        {
            Sent.Add(new KeyValuePair<string, Dictionary<string, object>>(name, data));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            return Record(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return Record("transaction", new Dictionary<string, object>
            {
                { "productId", productId }, { "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature }
            });
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            return Record("userId", new Dictionary<string, object> { { "userId", userId } });
        }

        public static AnalyticsResult SetUserGender(Gender gender)
        {
            return Record("userGender", new Dictionary<string, object> { { "gender", gender } });
        }

        public static AnalyticsResult SetUserBirthYear(int birthYear)
        {
            return Record("userBirthYear", new Dictionary<string, object> { { "birthYear", birthYear } });
        }
    }

    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            failure?.Invoke("No analytics service is available.");
        }
    }
}

namespace UnityEngine
{
    public static class RemoteSettings
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Not a Unity member: the host sets a remote value.</summary>
        public static void Set(string key, object value)
        {
            values[key] = value;
        }

        public static void ForceUpdate()
        {
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return Get(key, defaultValue);
        }
    }
}
