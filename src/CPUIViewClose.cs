/*
 * A close button for the cross-promo UIView, fired by touch or the Escape key. It asks listeners
 * to close the view through the cpCloseUIView message, and can optionally unload unused assets
 * when destroyed.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CPUIViewClose : ButtonWidget
{
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorHeader("Закрытие Cross-Promo UIView:")]
    [FullInspector.InspectorMargin(16)]
    public bool callUnloadAssets;
    [FullInspector.InspectorCategory("Action")]
    public bool ignoreLockWidget;

    protected override bool DoBreakTouch()
    {
        // Since && binds tighter than ||, this reads as: blocked if the widget can't execute, or
        // if widgets are locked and this button doesn't ignore the lock.
        return !widgetSettings.canExecute || GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets && !ignoreLockWidget;
    }

    protected override void DoTouch()
    {
        // The broadcast is sent only when something has subscribed to the event.
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCloseUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.cpCloseUIView);
            if (ignoreLockWidget)
            {
                // A lock-ignoring button disables itself after one close, so DoBreakTouch blocks
                // any later touch.
                widgetSettings.canExecute = false;
            }
        }
    }

    protected override void DoDestroy()
    {
        if (callUnloadAssets) { Resources.UnloadUnusedAssets(); }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Debug.Log("KeyCode.Escape cpuiviewclose");
            // Escape is ignored while a parental gate is shown. Otherwise the input state is
            // cleared and the normal touch path runs.
            if (!GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate)
            {
                Input.ResetInputAxes();
                Touch();
            }
        }
    }
}
