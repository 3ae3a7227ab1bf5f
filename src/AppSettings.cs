/*
 * Holds the application's settings as public fields grouped by area, read once from the
 * AppSettings text resource as JSON. Instance loads on first access and keeps the result, so every
 * later read gets the same object. When the resource is missing or empty, an error is logged and
 * an all-defaults object is kept instead. The field initializers act as defaults for any key the
 * JSON leaves out, because the serializer sets only the members it finds.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using Mage.AppInfo;

/// <summary>
/// Параметры приложения. Читаются один раз из Resources/AppSettings (JSON).
/// </summary>
public class AppSettings
{
    /// <summary>
    /// Path under a Resources folder, given to Resources.Load without an extension.
    /// </summary>
    private const string UriSettings = "AppSettings";

    private static AppSettings _instance;

    public static AppSettings Instance
    {
        get
        {
            // Loads only while nothing is cached. Later calls return the cached object, and that
            // includes the defaults object after a failed load, so a missing resource is not tried
            // again.
            if (_instance == null)
                _instance = Load();
            return _instance;
        }
    }

    private static AppSettings Load()
    {
        var asset = Resources.Load<TextAsset>(UriSettings);
        if (asset == null || string.IsNullOrEmpty(asset.text))
        {
            Debug.LogError("AppSettings: no settings in Resources/" + UriSettings);
            return new AppSettings();
        }

        // The settings are fields, not properties, so without IncludeFields none of them would be
        // read. The enum converter lets enum values such as MageAppUIViewMode be written as their
        // names.
        var options = new JsonSerializerOptions { IncludeFields = true };
        options.Converters.Add(new JsonStringEnumConverter());
        return JsonSerializer.Deserialize<AppSettings>(asset.text, options);
    }

    [Serializable]
    public class IAPSettings
    {
        public bool enabled;
        public bool broadcastPMEvents;
        public float timeWaitBeforeClose;
        public MageAppUIViewMode GetFullVersionViewMode = MageAppUIViewMode.BuyFullVersionView;
        public Dictionary<MageAppUILang, string> GetFullVersionUriPrefabs = new Dictionary<MageAppUILang, string>();
    }

    [Serializable]
    public class UISettings
    {
        public int sleepTimeout;
        public bool IsMultiLang;
        public MageAppUILang DefaultLang = MageAppUILang.en;
        public Dictionary<MageAppUILang, bool> SupportedLang = new Dictionary<MageAppUILang, bool>();
        public string UriClick = string.Empty;
        public string UrlHome = string.Empty;
    }

    [Serializable]
    public class PNSSettings
    {
        public bool enabled;
        public string appId = string.Empty;
        public string googleProjectNumber = string.Empty;
        public bool inAppAlertNotification;
    }

    [Serializable]
    public class SceneSettings
    {
        /// <summary>
        /// Stays 1 when the JSON has no Scene entry; Program registers the main scene under this
        /// index.
        /// </summary>
        public int MainIndex = 1;
    }

    [Serializable]
    public class CPSettings
    {
        public bool testMode;
        public bool resetActiveUpdate;
        public int denyRunUpdateFromLevel = -1;
        public bool alwaysLandscape;
        public MageAppUIViewMode UIViewMode = MageAppUIViewMode.CrossPromotionView;
        public Dictionary<MageAppUILang, string> UriPrefabs = new Dictionary<MageAppUILang, string>();
    }

    [Serializable]
    public class DLCSettings
    {
        public string SuffixContentUri = string.Empty;
    }

    [Serializable]
    public class AppLinkSettings
    {
        public string appId = string.Empty;
    }

    [Serializable]
    public class AppDomainSettings
    {
        public Dictionary<MageAppType, AppLinkSettings> AppLinks = new Dictionary<MageAppType, AppLinkSettings>();
    }

    public AppInfoSettings appInfo = new AppInfoSettings();
    public IAPSettings IAP = new IAPSettings();
    public UISettings UI = new UISettings();
    public PNSSettings PNS = new PNSSettings();
    public SceneSettings Scene = new SceneSettings();
    public CPSettings CP = new CPSettings();
    public DLCSettings DLC = new DLCSettings();

    /// <summary>Приложения домена (родственные приложения) по ключу</summary>
    public Dictionary<string, AppDomainSettings> ActiveAppDomain = new Dictionary<string, AppDomainSettings>();

    /// <summary>Перепроверять установленные приложения домена при возврате из паузы</summary>
    public bool refreshAppLinksInResume = true;
}
