// Stand-in for the Unity engine: the host's view of the Android activity stand-in (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Every call made to the Android activity, e.g. "com.unity3d.player.UnityPlayer.currentActivity.payForLevel(3)".
        public static List<string> AndroidCalls { get; } = new List<string>();

        static partial void ResetAndroid()
        {
            AndroidCalls.Clear();
        }
    }
}
