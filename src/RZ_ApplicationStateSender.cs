/*
 * Broadcasts a PlayMaker event to all FSMs: closeEventName when the application pauses and
 * openEventName when it resumes; an empty name sends nothing.
 */
using UnityEngine;

public class RZ_ApplicationStateSender : MonoBehaviour
{
    public string openEventName;
    public string closeEventName;

    void OnApplicationPause(bool pauseStatus)
    {
        string evName = pauseStatus ? closeEventName : openEventName;
        if (!string.IsNullOrEmpty(evName))
        {
            PlayMakerFSM.BroadcastEvent(evName);
        }

    }
}
