// Stand-in for the OneSignal Unity SDK's static API (OneSignal, v2 form), which cannot be had here: no push service is
// reached; what the game set is kept, and a test can deliver an opened notification to the registered handler.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    /// <summary>The builder that StartInit returns; EndInit finishes the initialization.</summary>
    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            notificationOpenedDelegate = handler;
            return this;
        }

        public void EndInit()
        {
            Initialized = this;
        }
    }

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    /// <summary>The finished initialization (null before EndInit).</summary>
    public static UnityBuilder Initialized { get; private set; }

    public static bool RequiresUserPrivacyConsent { get; private set; }

    public static bool UserProvidedConsent { get; private set; }

    /// <summary>Notifications delivered to the handler, in order.</summary>
    public static readonly List<OSNotificationOpenedResult> Delivered = new List<OSNotificationOpenedResult>();

    public static void SetRequiresUserPrivacyConsent(bool required)
    {
        RequiresUserPrivacyConsent = required;
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }

    public static void UserDidProvideConsent(bool consent)
    {
        UserProvidedConsent = consent;
    }

    /// <summary>
    /// Only a test calls this: the user opens a push notification with this data. It reaches the handler only once the
    /// SDK is initialized and, when consent is required, the user gave it; returns whether it was delivered.
    /// </summary>
    internal static bool DeliverOpenedNotificationForTest(Dictionary<string, object> additionalData)
    {
        if (Initialized == null || Initialized.notificationOpenedDelegate == null || (RequiresUserPrivacyConsent && !UserProvidedConsent))
        {
            return false;
        }

        var result = new OSNotificationOpenedResult
        {
            notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } }
        };
        Delivered.Add(result);
        Initialized.notificationOpenedDelegate(result);
        return true;
    }

    /// <summary>Only a test calls this: forgets everything set, as at a fresh start of the app.</summary>
    internal static void ResetForTest()
    {
        Initialized = null;
        RequiresUserPrivacyConsent = false;
        UserProvidedConsent = false;
        inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
        Delivered.Clear();
    }
}
