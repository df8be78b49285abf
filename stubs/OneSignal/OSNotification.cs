// Stand-in for the OneSignal Unity SDK's notification classes (OSNotificationOpenedResult, OSNotification,
// OSNotificationPayload), which cannot be had here: the parts of an opened notification that the game reads.
using System.Collections.Generic;

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}
