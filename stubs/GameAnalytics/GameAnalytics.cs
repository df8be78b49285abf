// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK: GameAnalytics, GAGender), which cannot be had here: no
// data leaves the machine; the events and user data sent after Initialize are kept in public lists a test can read.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAGender { Undefined, male, female }

    /// <summary>One event as the game sent it: its kind ("design", "business") and its fields.</summary>
    public class GAEventRecord
    {
        public string Kind;
        public string EventId;
        public float? Value;
        public string Currency;
        public int Amount;
        public string ItemType;
        public string ItemId;
        public string CartType;
        public string Receipt;
        public string Signature;
    }

    public static class GameAnalytics
    {
        /// <summary>Events sent after Initialize, in order (events before it are dropped, as the SDK drops them).</summary>
        public static readonly List<GAEventRecord> Events = new List<GAEventRecord>();

        public static bool Initialized { get; private set; }

        public static GAGender Gender { get; private set; }

        public static int BirthYear { get; private set; }

        public static void Initialize()
        {
            Initialized = true;
        }

        public static void NewDesignEvent(string eventName)
        {
            Record(new GAEventRecord { Kind = "design", EventId = eventName });
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record(new GAEventRecord { Kind = "design", EventId = eventName, Value = eventValue });
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Record(new GAEventRecord
            {
                Kind = "business", Currency = currency, Amount = amount, ItemType = itemType, ItemId = itemId,
                CartType = cartType, Receipt = receipt, Signature = signature
            });
        }

        public static void SetGender(GAGender gender)
        {
            Gender = gender;
        }

        public static void SetBirthYear(int birthYear)
        {
            BirthYear = birthYear;
        }

        /// <summary>Only a test calls this: forgets everything sent, as at a fresh start of the app.</summary>
        internal static void ResetForTest()
        {
            Initialized = false;
            Gender = GAGender.Undefined;
            BirthYear = 0;
            Events.Clear();
        }

        private static void Record(GAEventRecord record)
        {
            if (!Initialized)
            {
                UnityEngine.Debug.LogWarning("[GameAnalytics]: event dropped, GameAnalytics is not initialized [" + (record.EventId ?? record.ItemId) + "]");
                return;
            }
            Events.Add(record);
        }
    }
}
