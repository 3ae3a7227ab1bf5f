/*
 * Button widget bound to one app domain key. It shows localAppLink or storeAppLink depending on
 * whether the app is installed and asks AppDomainController to open the app or its store. The
 * install state comes from the controller's cache at start, from a forced check on each touch, and
 * from adChangeStateAppLink broadcasts matching appKey. When the app is missing in a Full build,
 * the open goes through the parental gate.
 */
using System;

using FullInspector;

using UnityEngine;

public class OpenAppLinkButton : ButtonWidget {
  #region Fields
  [InspectorMargin (16)]
  [InspectorCategory ("Action")]
  public string appKey;
  [InspectorCategory ("Action")]
  [InspectorTooltip ("Сделать актиным GameObject, когда AppLink локальная(приложение установленно)")]
  public GameObject localAppLink;
  [InspectorTooltip ("Сделать актиным GameObject, когда AppLink магазтна(приложение не установленно)")]
  [InspectorCategory ("Action")]
  public GameObject storeAppLink;
  [InspectorMargin (16)]
  [InspectorCategory ("Action")]
  [InspectorTooltip ("Если false то позволяет блокировать обработку Touch через AppState.Instance.lockWidgets")]
  public bool ignoreLockWidget;
  [InspectorCategory ("Action")]
  public bool addListenerRefreshAppLink = true;
  /// <summary>
  /// Must be set before the AppIsInstalled setter runs, because the setter reads it to decide on
  /// the gate.
  /// </summary>
  private MageAppType _appType;
  private bool _appIsInstalled;
  #endregion

  #region Properties

  protected bool AppIsInstalled {
    set {
      this._appIsInstalled = value;
      if (this.localAppLink != null)
        this.localAppLink.SetActive (this._appIsInstalled);
	  
      if (this.storeAppLink != null)
        this.storeAppLink.SetActive (!this._appIsInstalled);

      // The gate applies only to a Full build without the app installed. For example, a Full build
      // with the app missing gets true, while a Lite build or an installed app gets false.
      this.widgetSettings.parentalGate = !this._appIsInstalled; // if parentalGate is true then App is not installed
      this.widgetSettings.parentalGate = this.widgetSettings.parentalGate && this._appType == MageAppType.Full; // parentalGate only Full versions
    }
  }
  #endregion

  #region Methods

  /// <summary>
  /// Ignores broadcasts for other keys, because every button with the listener receives each
  /// change.
  /// </summary>
  private void OnRefreshAppLink (string a_appKey, bool isInstalled)
  {
    if (this.appKey == a_appKey)
      this.AppIsInstalled = isInstalled;
  }
  #endregion

  #region 
  protected override void DoAwake ()
  {
    this._appType = AppSettings.Instance.appInfo.ActiveAppType;

    if (this.addListenerRefreshAppLink)
      Messenger.AddListener<string, bool>(AppState.EventTypes.adChangeStateAppLink, this.OnRefreshAppLink);
  }

  protected override void DoStart ()
  {
    this.AppIsInstalled = GlobalSingletonBehaviourStd<AppDomainController>.Instance.AppIsInstalled(this.appKey);
  }

  protected override bool DoBreakTouch ()
  {
    // Touch is blocked when widgets are locked and ignoreLockWidget is false, or when canExecute
    // is false. For example, lockWidgets true with ignoreLockWidget false returns true.
    return ((this.ignoreLockWidget || !AppState.Instance.lockWidgets) && this.widgetSettings.canExecute) == false;
  }

  protected override void DoTouch ()
  {
    // A forced check updates the visuals and the gate flag before the flag is read below.
    this.AppIsInstalled = GlobalSingletonBehaviourStd <AppDomainController>.Instance.AppIsInstalled (this.appKey, true);

    if (this.widgetSettings.parentalGate)
      AppState.Instance.parentalGateSvc.CreateUIView(delegate(MonoBehaviour p) {
        GlobalSingletonBehaviourStd<AppDomainController>.Instance.GoAppLink (this.appKey); // else We're calling this function
        return;
      });
    else
      GlobalSingletonBehaviourStd<AppDomainController>.Instance.GoAppLink(this.appKey);
  }

  protected override void DoDestroy ()
  {
    // Removes the listener only if it was added, and only while the event table still has the
    // entry.
    if (this.addListenerRefreshAppLink && Messenger.eventTable.ContainsKey(AppState.EventTypes.adChangeStateAppLink))
      Messenger.RemoveListener<string, bool>(AppState.EventTypes.adChangeStateAppLink, this.OnRefreshAppLink);
  }
  #endregion
}
