// Stand-in for the phone's app launcher (SysUtilsProxy native plugin): answers from a host-given list of installed apps.
using UnityEngine;

public static class SysUtilsProxy
{
    public static bool AppIsInstalled(string bundle)
    {
        return EngineHost.InstalledApps.Contains(bundle);
    }

    public static void OpenApp(string bundle, bool flag)
    {
        EngineHost.OpenedApps.Add(bundle);
        Debug.Log("OpenApp " + bundle);
    }
}
