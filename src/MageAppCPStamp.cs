using System;
using UnityEngine;

[System.Serializable]
public enum CPStampAction {
    None,
    Enabled,
    Show,
    RemoteUpdateData
}

[System.Serializable]
public struct CPStampState {
    public bool enabled;  // stamp / banner enabled
    public bool show;     // show (start) now
}
