/*
 * Registers with OneSignal for push notifications when the PNS settings are enabled and carry an
 * app id. Each received notification goes through a static handler to the live singleton, which
 * rebroadcasts it on the Messenger pnsNotification event. Otherwise Start schedules Shutdown after
 * 7 seconds, and Shutdown calls Release(false).
 */
using System.Collections.Generic;

public class AppPushController : GlobalSingletonBehaviourStd<AppPushController> {

  #region Static methods

  /// <summary>
  /// Static so it can be handed to OneSignal as the callback. It drops the notification when no
  /// instance exists.
  /// </summary>
  private static void HandleNotification (string message, Dictionary<string, object> additionalData, bool isActive)
  {
    if (GlobalSingletonBehaviourStd<AppPushController>._instance != null)
      GlobalSingletonBehaviourStd<AppPushController>._instance.DoNotification (message, additionalData, isActive);
  }
  #endregion

  #region Methods
  protected void DoNotification (string message, Dictionary<string, object> additionalData, bool isActive)
  {
    // Forwards the message, the extra data and the active flag unchanged, but only when a
    // pnsNotification entry exists in the event table.
    if (Messenger.eventTable.ContainsKey (AppState.EventTypes.pnsNotification))
      Messenger.Broadcast<string, Dictionary<string, object>, bool> (AppState.EventTypes.pnsNotification, message, additionalData, isActive);
  }
  #endregion
		
  #region MonoBehaviour Methods
  private void Shutdown ()
  {
    Release (false);
  }

  private void Start ()
  {
    AppSettings.PNSSettings pns = AppSettings.Instance.PNS;
    if (pns.enabled && !string.IsNullOrEmpty (pns.appId)) {
      OneSignal.Init (pns.appId, pns.googleProjectNumber, new OneSignal.NotificationReceived (AppPushController.HandleNotification));
      OneSignal.EnableInAppAlertNotification (pns.inAppAlertNotification);
      OneSignal.EnableNotificationsWhenActive (true);
    } else
      this.Invoke ("Shutdown", 7);
  }
  #endregion
		
}
