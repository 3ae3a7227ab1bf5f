// Stand-in host part for the phone's app launcher (SysUtilsProxy): installed apps and what was opened.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Apps the phone has installed (none by default).</summary>
        public static readonly List<string> InstalledApps = new List<string>();

        /// <summary>Apps opened through SysUtilsProxy.OpenApp.</summary>
        public static readonly List<string> OpenedApps = new List<string>();

        public static void SetInstalledApps(params string[] apps)
        {
            InstalledApps.Clear();
            InstalledApps.AddRange(apps);
        }

        static partial void ResetStart()
        {
            InstalledApps.Clear();
            OpenedApps.Clear();
        }
    }
}
