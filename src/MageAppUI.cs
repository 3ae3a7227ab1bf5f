/*
 * Declares serializable enums for UI language, app category, app type, Android store and aspect
 * ratio; the MageAppUI namespace is empty, so these enums sit in the global namespace.
 */
using System;
using UnityEngine;

namespace MageAppUI {
}

[System.Serializable]
public enum MageAppUILang {
    none = 0,
    en = 1,
    ru = 2,
    jp = 3,
    fr = 4,
    sp = 5,
    it = 6,
    pt = 7,
    de = 8,
    cn = 9,
    kr = 10,
    tr = 11
}

[System.Serializable]
public enum MageAppCategory {
    None = 0,
    Books = 1,
    Education = 2,
    Games = 3,
    Music = 4,
    Kids = 5            // Family
}

[System.Serializable]
public enum MageAppType {
    Single = 0,
    Full = 1,
    Lite = 2
}

[System.Serializable]
public enum MageAppAndroidStore {
    GooglePlayMarket = 0,   // com.android.vending
    AmazonAppstore = 1,     // com.amazon.venezia
    YandexStore = 2,        // ru.qip.storeclient.app
    SamsungGalaxyApps = 3   // com.sec.android.app.samsungapps
}

[System.Serializable]
public enum MageAppAspectRatio {
    /// <summary>
    /// Aspect4by3 is pinned at zero, so the next three count up to 3, while the two negative values
    /// sit below it.
    /// </summary>
    AspectOthers = -2,
    Aspect5by4 = -1,
    Aspect4by3 = 0,
    Aspect3by2, // = 1
    Aspect16by10, // = 2
    Aspect16by9 // = 3
}
