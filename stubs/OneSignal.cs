// Stand-in for the OneSignal push service (global OneSignal): records what it was given; no service behind it.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    internal static string appId;
    internal static string googleProjectNumber;
    internal static NotificationReceived received;
    internal static bool inAppAlert;
    internal static bool whenActive;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        OneSignal.appId = appId;
        OneSignal.googleProjectNumber = googleProjectNumber;
        received = inNotificationDelegate;
        UnityEngine.Debug.Log("OneSignal.Init " + appId + " " + googleProjectNumber);
    }

    public static void EnableInAppAlertNotification(bool enable) { inAppAlert = enable; }

    public static void EnableNotificationsWhenActive(bool enable) { whenActive = enable; }
}
