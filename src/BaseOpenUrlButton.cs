/*
 * Opens the address returned by GetUri when the button is touched, optionally behind a parental
 * gate. Subclasses supply the address.
 */
using FullInspector;
using System;
using UnityEngine;

public class BaseOpenUrlButton : ButtonWidget
{
    [InspectorCategory("Action")]
    [InspectorMargin(16)]
    [InspectorTooltip(@"Если false то позволяет блокировать обработку Touch через AppState.Instance.lockWidgets")]
    public bool ignoreLockWidget = false;

    public virtual string GetUri()
    {
        return string.Empty;
    }

    protected override bool DoBreakTouch()
    {
        // Touch is blocked while the global widget lock is set, unless ignoreLockWidget is true.
        // It is also blocked whenever the widget cannot execute.
        return (!ignoreLockWidget && AppState.Instance.lockWidgets) || !widgetSettings.canExecute; 
    }

    protected override void DoTouch()
    {
        var uri = GetUri();
        // The base GetUri returns an empty string, so a subclass that does not override it opens
        // nothing.
        if (String.IsNullOrEmpty(uri))
        {
            return;
        }

        //Если false - то переходим во внешний магазин без подтверждения
        if (widgetSettings.parentalGate)
        {
            AppState.Instance.parentalGateSvc.CreateUIView((m) => { Application.OpenURL(uri); });
        }
        else
        {
            Application.OpenURL(uri);
        }
    }
}
