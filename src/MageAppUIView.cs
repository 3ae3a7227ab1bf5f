/*
 * Declares serializable UI view events and a flags enum of view modes.
 */
using System;
using UnityEngine;

/// <summary>
/// Values do not follow listing order: BeforeCreateUIView is 5 and CancelCreateUIView is 6 but
/// appear before CreateUIView at 2, so anything comparing events numerically must go by the values.
/// </summary>
[System.Serializable]
public enum MageAppUIViewEvent {
    None = 0,
    LangUI = 1,
    BeforeCreateUIView = 5,
    CancelCreateUIView = 6,
    CreateUIView = 2,
    ShowUIView = 3,
    CloseUIView = 4,
    AfterCloseUIView = 7
}

/// <summary>
/// Each mode is a separate bit, so modes combine with bitwise OR; for example InfoView | HelpView
/// is 3, and None, at 0, means no mode.
/// </summary>
[System.Serializable]
[System.Flags]
public enum MageAppUIViewMode {
    None = 0x0,                    // 0
    InfoView = 0x1,                // 1
    HelpView = 0x2,                // 2
    SettingsView = 0x4,            // 4
    CrossPromotionView = 0x8,      // 8
    ParentalGateView = 0x10,       // 16
    BuyFullVersionView = 0x20,     // 32
    FadingView = 0x40,             // 64
    ReviewView = 0x80,             // 128
    InfoWithInAppView = 0x100,     // 256
    InAppView = 0x200,             // 512
    InAppActionView = 0x400,       // 1024
    SceneObjectView = 0x800,       // 2048
    PlayMakerView = 0x1000,        // 4096 
    DummyView = 0x2000,            // 8192
    AppLinksView = 0x4000          // 16384
}
