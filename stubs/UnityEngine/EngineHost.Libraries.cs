// Stand-in for the Unity engine host: the part for the outside libraries (Messenger, TouchKit, OneSignal).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetLibraries()
        {
            Messenger.eventTable.Clear();
            TouchKit.ResetAll();
            OneSignal.received = null;
        }

        // Delivers a push notification to the delegate given to OneSignal.Init; false if none was given.
        public static bool DeliverPushNotification(string message, Dictionary<string, object> additionalData, bool isActive)
        {
            if (OneSignal.received == null) return false;
            OneSignal.received(message, additionalData, isActive);
            return true;
        }
    }
}
