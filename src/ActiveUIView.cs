/*
 * Button widget that shows or hides a target UIView when touched, and keeps the
 * AppState.UIViewMode flags and Messenger events in step with it. DoTouch first updates the mode
 * flags and broadcasts. It then either runs OnAction directly or asks the parental gate service to
 * run it on success; a rejection undoes an opening. OnAction can wrap the SetActive call in a
 * fade-out/fade-in sequence, and the widget stays disabled until that sequence ends. DoAwake
 * fetches _appState, and every later touch uses it, so DoAwake must run first.
 */
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent ]
public class ActiveUIView : ButtonWidget
{
    #region properties

    [InspectorHeader("Параметры Active UIView")]
    [InspectorOrder( 1  )]
    [InspectorCategory("Action")]
    [InspectorMargin( 16 )]
    public MageAppUIViewMode modeUIView;

    [InspectorOrder( 1.1  )]
    [InspectorCategory("Action")]
    public GameObject UIView = null;

    [InspectorComment(CommentType.Info , "Эффект перехода")]
    [InspectorCategory("Action")]
    public bool fading = false;

    #endregion

    #region Data

    /// <summary>
    /// Cached in DoAwake; DoBreakTouch and DoTouch use it without a null check.
    /// </summary>
    private AppState _appState = null;
    #endregion

    #region Properties
    
    [InspectorOrder( 1.2  )]
    [InspectorComment( CommentType.Warning, "Если makeActive == true то UIView делается активным" )]
    [InspectorCategory("Action")]
    public bool makeActive = true;

    [InspectorShowIf("fading")]
    [InspectorCategory("Action")]
    public float fadingOutTime = 0.5f;

    [InspectorShowIf("fading")]   
    [InspectorCategory("Action")]
    public float fadingInTime = 0.5f;
    #endregion
    
    #region MonoBehaviour

    /// <summary>
    ///    Awake.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        _appState = GlobalSingletonBehaviourStd<AppState>.Instance;
    }
    #endregion    
    #region Methods

    protected override bool DoBreakTouch()
    {
        // The touch is broken when this widget is disabled or AppState locks all widgets.
        return !this.widgetSettings.canExecute || _appState.lockWidgets;
    }
    
    /// <summary>
    /// Сделать UIView активным или неактивным по полю "makeActive"
    /// </summary>
    protected void DoAction()
    {
        if (UIView != null )
        {
            UIView.SetActive(this.makeActive);
        }
    }
    
    protected void OnAction()
    {
        if (!fading)
        {
            this.DoAction();
            return;
        }

        //строим затемнение и запускаем перезарузку
        widgetSettings.canExecute = false;
        // With the defaults of 0.5 and 0.5, the view toggles at 0.7 s and fade-in starts then.
        // canExecute comes back at 0.7 + 1 + 0.5 = 2.2 s, so touches during the whole sequence are
        // refused.
        MgScreenFaderController.Run( Mage.Effects.MageAppFadingMode.OutContinued , fadingOutTime );

        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback(this.fadingOutTime + 0.2f ,
            () =>
            {
                this.DoAction();
                MgScreenFaderController.Run( Mage.Effects.MageAppFadingMode.In , fadingInTime );
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(1 ,
                () =>
                {
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingInTime ,
                        () =>
                        {
                            widgetSettings.canExecute = true;
                        }));
                }));
            })) ;
    }
    
    protected override void DoTouch()
    {
        if (this.UIView == null)
        {
            return;
        }

        if ( !widgetSettings.canExecute || _appState.lockWidgets )
        {
            return;
        }

        if (makeActive)
        {
            // UIViewMode is a set of bit flags: opening ORs this mode in, and closing masks it out
            // with ~, so bits of other open views stay set.
            _appState.UIViewMode |= modeUIView;

            // A broadcast is sent only when the event key has listeners; the same guard comes
            // before every broadcast here.
            if (Messenger.eventTable.ContainsKey(AppState.EventTypes.beforeCreateUIView))
            {
                Messenger.Broadcast(AppState.EventTypes.beforeCreateUIView, modeUIView);
            }
        }
        else
        {
            _appState.UIViewMode &= ~modeUIView;

            if (Messenger.eventTable.ContainsKey(AppState.EventTypes.closeUIView))
            {
                Messenger.Broadcast(AppState.EventTypes.closeUIView, modeUIView);
            }
        }
        
        // With the gate, the flags and events above are already applied before the user answers.
        // The reject callback rolls back only an opening, clearing the flag and sending
        // cancelCreateUIView; a close is not rolled back.
        if ( this.widgetSettings.parentalGate )
        {
            _appState.parentalGateSvc.CreateUIView( 
                p =>
                {
                    this.OnAction();
                } , 
                r =>
                {
                    if (makeActive)
                    {
                        _appState.UIViewMode &= ~modeUIView;
                    }
                    if (makeActive && Messenger.eventTable.ContainsKey(AppState.EventTypes.cancelCreateUIView) )
                    {
                        Messenger.Broadcast(AppState.EventTypes.cancelCreateUIView , modeUIView );
                    }
                }
             );
        }
        else
        {
            this.OnAction();    
        }
    }
    #endregion
}
