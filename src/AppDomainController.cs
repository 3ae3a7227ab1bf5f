/*
 * Tracks, for each configured app domain key, whether a linked app is installed on the device, and
 * opens that app or its store page. DoAwake loads the domains from AppSettings, seeds the status
 * table and checks each key. CheckAppLink and GoAppLink pick the app in the same order: Single
 * first, then Full with Lite as a fallback, then Lite alone. RefreshAppLinks rechecks every known
 * key and broadcasts adChangeStateAppLink for each status that changed. It runs once after Start
 * and again after each resume when refreshAppLinksInResume is set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Контроллер управления доменами продуктов
/// </summary>
public class AppDomainController : GlobalSingletonBehaviourStd<AppDomainController> {
  #region Fields
  /// <summary> Общая конфигурация доменации </summary>
  private Dictionary<string, AppSettings.AppDomainSettings> _appDomains;
  /// <summary> Стстус наличия приложения во всех доменах </summary>
  private Dictionary<string, bool> _appLinkLocal;
  /// <summary> Перепроверяем статус приложения при возвращением приложения из паузы </summary>
  private bool _refreshStatus;
  #endregion

  #region Methods

  /// <summary>
  /// Answers from the cached _appLinkLocal table, so without forceCheck the result is only as fresh
  /// as the last check. A key that is missing from the table gives false.
  /// </summary>
  public bool AppIsInstalled(string appKey, bool forceCheck = false) {
    if (forceCheck) {
      this.CheckAppLink(appKey);
    }

    if (this._appLinkLocal.ContainsKey(appKey)) {
      return this._appLinkLocal[appKey];
    }

    return false;
  }

  public void RefreshAppLinks() {
    // Iterates over a snapshot of the keys because CheckAppLink writes into _appLinkLocal during
    // the loop.
    foreach (string appKey in new List<string>(this._appLinkLocal.Keys)) {
      bool lastStatus = this._appLinkLocal[appKey];
      this.CheckAppLink(appKey);
      // Broadcasts only when the status differs from the one before the check, and only when the
      // Messenger event table has an entry for the event.
      if (lastStatus != this._appLinkLocal[appKey] && Messenger.eventTable.ContainsKey(AppState.EventTypes.adChangeStateAppLink))
        Messenger.Broadcast<string, bool>(AppState.EventTypes.adChangeStateAppLink, appKey, this._appLinkLocal[appKey]);
    }
  }


  /// <summary>
  /// Opens the installed app, or else its store page, and caches the install status it found on the
  /// way. Returns true whenever a Single, Full or Lite link exists, whether or not the app was
  /// installed. Returns false for an empty key, an unknown key or a domain with none of those link
  /// types.
  /// </summary>
  public bool GoAppLink(string appKey) {
    if (string.IsNullOrEmpty(appKey))
      return false;

    if (!this._appDomains.ContainsKey(appKey))
      return false;

    AppSettings.AppDomainSettings appInfo = this._appDomains[appKey];
    Dictionary<MageAppType, AppSettings.AppLinkSettings> appLinks = appInfo.AppLinks;

    // 2. Определяю, что только группа Full или Single, то только одно или есть Single и Lite, то дополнительная настроика.

    string fullSid;
    string unityBundle;
    string sid;

    if (appLinks.ContainsKey(MageAppType.Single)) { // If Single
      sid = appLinks[MageAppType.Single].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);
      if (SysUtilsProxy.AppIsInstalled(unityBundle)) {
        this._appLinkLocal[appKey] = true;
        SysUtilsProxy.OpenApp(unityBundle, true);
      } else {
        this._appLinkLocal[appKey] = false;
        MgCommonUtils.GetAppInStore(sid);
      }
      return true;
    } else if (appLinks.ContainsKey(MageAppType.Full)) { // Else if Full
      sid = appLinks[MageAppType.Full].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);

      if (SysUtilsProxy.AppIsInstalled(unityBundle)) {
        this._appLinkLocal[appKey] = true;
        SysUtilsProxy.OpenApp(unityBundle, true);
      } else if (appLinks.ContainsKey(MageAppType.Lite)) {
        // The Full id is kept so the store step can still choose Full after sid has been switched
        // to the Lite id.
        fullSid = sid; // save sid of Full
        sid = appLinks[MageAppType.Lite].appId;
        unityBundle = MgCommonUtils.GetAppLocalUri(sid);
        if (SysUtilsProxy.AppIsInstalled(unityBundle)) {
          this._appLinkLocal[appKey] = true;
          SysUtilsProxy.OpenApp(unityBundle, true);

        } else {
          this._appLinkLocal[appKey] = false;
          // With neither Full nor Lite installed, the store page depends on the running build. For
          // example, a Lite build opens the store for the Lite id, and a Full build opens it for
          // the Full id.
          if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Full) // Если текущее приложение Full, то устанавливаем full
            MgCommonUtils.GetAppInStore(fullSid);
          else // Если текущее приложение или Lite то только Lite
            MgCommonUtils.GetAppInStore(sid);
        }
      } else { // I haven't Lite
        this._appLinkLocal[appKey] = false;
        MgCommonUtils.GetAppInStore(sid);
      }
      return true;

    } else if (appLinks.ContainsKey(MageAppType.Lite)) {
      sid = appLinks[MageAppType.Lite].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);

      if (SysUtilsProxy.AppIsInstalled(unityBundle)) {
        this._appLinkLocal[appKey] = true;
        SysUtilsProxy.OpenApp(unityBundle, true);
      } else {
        this._appLinkLocal[appKey] = false;
        MgCommonUtils.GetAppInStore(sid);
      }
      return true;
    }

    return false;
  }


  /// <summary>
  /// Uses the same Single, Full, Lite order as GoAppLink but only records the install status. It
  /// never opens an app or a store. A domain with Full and Lite counts as installed if either one
  /// is installed.
  /// </summary>
  private bool CheckAppLink(string appKey) {
    if (string.IsNullOrEmpty(appKey))
      return false;

    if (!this._appDomains.ContainsKey(appKey))
      return false;

    AppSettings.AppDomainSettings appInfo = this._appDomains[appKey];
    Dictionary<MageAppType, AppSettings.AppLinkSettings> appLinks = appInfo.AppLinks;

    // 2. Определяю, что только группа Full или Single, то только одно или есть Single и Lite, то дополнительная настроика.
    string sid = string.Empty;
    string unityBundle;

    if (appLinks.ContainsKey(MageAppType.Single)) { // If Single
      sid = appLinks[MageAppType.Single].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);
      this._appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(unityBundle);
      return true;
    } else if (appLinks.ContainsKey(MageAppType.Full)) { // Else if Full
      sid = appLinks[MageAppType.Full].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);

      if (SysUtilsProxy.AppIsInstalled(unityBundle)) {
        this._appLinkLocal[appKey] = true;
      } else if (appLinks.ContainsKey(MageAppType.Lite)) {
        sid = appLinks[MageAppType.Lite].appId;
        unityBundle = MgCommonUtils.GetAppLocalUri(sid);
        this._appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(unityBundle);
      } else { // I haven't Lite
        this._appLinkLocal[appKey] = false;
      }
      return true;
    } else if (appLinks.ContainsKey(MageAppType.Lite)) {
      sid = appLinks[MageAppType.Lite].appId;
      unityBundle = MgCommonUtils.GetAppLocalUri(sid);
      this._appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(unityBundle);
    }

    return false;
  }
  #endregion



  #region MonoBehaviour events
  protected override void DoAwake() {
    base.DoAwake();

    // Every key of this domain table becomes a key of the status table below, and only those keys
    // are refreshed later.
    this._appDomains = AppSettings.Instance.ActiveAppDomain;

    this._appLinkLocal = new Dictionary<string, bool>();

    // Read once here, so OnApplicationPause ignores later changes to the setting.
    this._refreshStatus = AppSettings.Instance.refreshAppLinksInResume;

    // 1. Checking status of present app
    foreach (string appKey in this._appDomains.Keys) {
      // Seeds false first so that the key is in the table even when CheckAppLink returns before
      // writing, as it does for a domain with no Single, Full or Lite link.
      this._appLinkLocal.Add(appKey, false);
      this.CheckAppLink(appKey);
    }
  }


  private void Start() {
    // Перепроверка статуса, если каким-то образом автоматическая перепроверка AppLinks будет сломана
    this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(7, delegate {
      this.RefreshAppLinks();
    }));
  }


  private void OnApplicationPause(bool pauseStatus) {
    // Unity passes true when the app pauses and false when it resumes. The refresh runs only on
    // resume, after a delay of 3, and only when the setting allows it.
    if (pauseStatus || !this._refreshStatus)
      return;

    this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(3, delegate {
      this.RefreshAppLinks();
    })); 
  }
  #endregion

}
