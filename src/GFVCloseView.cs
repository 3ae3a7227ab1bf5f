/*
 * A close button for the Get Full Version UIView. On touch or Escape, it broadcasts gfvCloseUIView
 * unless GFVController reports the view already closing.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GFVCloseView : ButtonWidget
{
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorHeader("Закрытие Get Full Version UIView:")]
    [FullInspector.InspectorMargin(16)]
    public bool callUnloadAssets;

    protected override bool DoBreakTouch()
    {
        // The base checks run first, and the closing flag is consulted only if they allow the
        // touch.
        var result = base.DoBreakTouch();
        if (!result)
        {
            result = GlobalSingletonBehaviourStd<GFVController>.Instance.isClosingView;
        }

        return result;
    }

    protected override void DoTouch()
    {
        // This repeats the closing check, because Update's Escape path also reaches Touch.
        if (GlobalSingletonBehaviourStd<GFVController>.Instance.isClosingView) { return; }

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvCloseUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.gfvCloseUIView);
        }
    }

    protected override void DoDestroy()
    {
        // Any unused assets are unloaded only when the inspector option is on.
        if (callUnloadAssets) { Resources.UnloadUnusedAssets(); }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Debug.Log("KeyCode.Escape gfvcloseview");
            // Escape acts as a touch unless a parental gate is on screen.
            if (!GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate)
            {
                Input.ResetInputAxes();
                Touch();
            }
        }
    }
}
