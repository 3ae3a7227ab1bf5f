// Stand-in for the OneSignal push service (global OneSignal): prints what it was given and keeps the notification delegate; no service behind it.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    internal static NotificationReceived received;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        received = inNotificationDelegate;
        UnityEngine.Debug.Log("OneSignal.Init " + appId + " " + googleProjectNumber);
    }

    public static void EnableInAppAlertNotification(bool enable) { }

    public static void EnableNotificationsWhenActive(bool enable) { }
}
