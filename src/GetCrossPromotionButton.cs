/*
 * An Android button whose touch calls exitGame on the current Unity activity. It also carries an
 * open path, OnAction, that broadcasts cpCreateUIView with UIContainer. With fading on, that
 * broadcast waits for a screen fade-out and is followed by a fade-in. widgetSettings.canExecute is
 * the shared gate: OnAction clears it, and the cpShowUIView(false) and cpAfterCloseUIView handlers
 * set it again. DoBreakTouch refuses touches while it is false, while a UIView is shown, or while
 * widgets are locked. Messenger listeners are added in DoAwake and removed in DoDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class GetCrossPromotionButton : ButtonWidget
{
    [FullInspector.InspectorName("UIContainer")]
    [FullInspector.InspectorHeader("Настройки создания UIView")]
    [FullInspector.InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
    [FullInspector.InspectorCategory("Action")]
    public GameObject UIContainer;
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorShowIf("usingPlayMaker")]
    [FullInspector.InspectorTooltip("Отпралять сообщение в PM: MG_CP_OPEN_UIVIEW")]
    public bool broadcastDoTouchPMEvent;

    /// <summary>
    /// Cached in DoAwake and read by DoBreakTouch, so touches must come after DoAwake.
    /// </summary>
    AppState _appState;
    GameObject go;

    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorName("Auto Bind UIContainer")]
    public bool autoBindUIContainer = true;
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorComment("Список объектов которые отключаются при показе UIView Cross-promotion (для повышения fps)")]
    public GameObject[] deactivateObjects = new GameObject[0];

    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorComment(FullInspector.CommentType.None, "Эффект перехода")]
    public bool fading = true;
    [FullInspector.InspectorShowIf("fading")]
    [FullInspector.InspectorCategory("Action")]
    public float fadingOutTime = 0.5f;
    [FullInspector.InspectorShowIf("fading")]
    [FullInspector.InspectorCategory("Action")]
    public float fadingInTime = 0.5f;

    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorComment(FullInspector.CommentType.None, "Parental Gate на банере для других языков")]
    public bool useParentalGateForNoneSupportLang = true;

    bool isUIContainer
    {
        get
        {
            // True when auto-binding is on even if no container is set, so a true result does not
            // guarantee a non-null UIContainer.
            return UIContainer != null || autoBindUIContainer;
        }
    }

    /// <summary>
    /// Состояние объекта для создания UIView
    /// </summary>
    /// <param name="isShow"></param>
    void OnShowUIView(bool isShow)
    {
        // Only the hide notification re-enables the button, and only if it was disabled.
        if (!isShow && !widgetSettings.canExecute)
        {
            widgetSettings.canExecute = true; 
        }
    }

    protected void OnActiveMainObjects(bool isActive)
    {
        // не используется!
    }

    /// <summary>
    /// Состояние объекта после закрытия UIView
    /// </summary>
    void OnAfterCloseUIView()
    {
        widgetSettings.canExecute = true;
    }

    protected void OnAction()
    {
        // Cleared before any broadcast, so touches arriving during the fade are refused by
        // DoBreakTouch.
        widgetSettings.canExecute = false;
        if (broadcastDoTouchPMEvent)
        {
            PlayMakerFSM.BroadcastEvent("MG_CP_OPEN_UIVIEW");  
        }

        // Without fading, the create request goes out at once and no fader runs.
        if (!fading)
        {
            if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))
            {
                Messenger.Broadcast(AppState.EventTypes.cpCreateUIView, UIContainer);
            }
        }
        else
        {
            // The fade-out starts here, and the coroutine sends the create request when it ends.
            MgScreenFaderController.Run(global::Mage.Effects.MageAppFadingMode.OutContinued, fadingOutTime);
            StartCoroutine(RoutineAction());
        }
    }

    IEnumerator RoutineAction()
    {
        // With the defaults this waits 0.6 s, then broadcasts, waits 0.1 s more, and fades in over
        // 0.5 s.
        yield return new WaitForSeconds(fadingOutTime + 0.1f);

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.cpCreateUIView, UIContainer);
        }

        yield return new WaitForSeconds(0.1f);
        MgScreenFaderController.Run(global::Mage.Effects.MageAppFadingMode.In, fadingInTime);        
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        _appState = GlobalSingletonBehaviourStd<AppState>.Instance;
        // Если не указали контейнер для UIView значит возьмем его из AppState
        if (UIContainer == null && autoBindUIContainer) { UIContainer = _appState.UIContainer; }

        // These handlers stay registered until DoDestroy removes them.
        Messenger.AddListener<bool>(AppState.EventTypes.cpShowUIView, OnShowUIView);
        Messenger.AddListener(AppState.EventTypes.cpAfterCloseUIView, OnAfterCloseUIView);
        Messenger.AddListener<bool>("mg_uiActiveMSObjects", OnActiveMainObjects);
    }

    protected override bool DoBreakTouch()
    {
        return !widgetSettings.canExecute || _appState.IsShowUIView || _appState.lockWidgets;
    }

    protected override void DoTouch()
    {
        Debug.Log("----");
        Debug.Log("unity端点击了退出");
        // Fetches UnityPlayer's static currentActivity and calls its exitGame method with no
        // arguments, after the two log lines.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("exitGame");
    }

    protected override void DoDestroy()
    {
        // Each removal is skipped when the messenger table has no entry for that event.
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpShowUIView))
        {
            Messenger.RemoveListener<bool>(AppState.EventTypes.cpShowUIView, OnShowUIView);
        }
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpAfterCloseUIView))
        {
            Messenger.RemoveListener(AppState.EventTypes.cpAfterCloseUIView, OnAfterCloseUIView);
        }
        if (Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects"))
        {
            Messenger.RemoveListener<bool>("mg_uiActiveMSObjects", OnActiveMainObjects);
        }
    }	
}
