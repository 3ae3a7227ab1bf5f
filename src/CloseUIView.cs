/*
 * Button widget that destroys a UIView GameObject when it is touched, or when Escape is released
 * if isHookEsc is set, and announces the close through Messenger. Without fading, the order is
 * beforePrefabCloseEvent, closeUIView, destroy, afterCloseUIView, all in one call. With fading,
 * the destroy and afterCloseUIView wait until the screen has faded out. During that wait both this
 * widget and the global lockWidgets flag are held, and the delayed callback restores both. The
 * callUnloadAssets option unloads unused assets when this component itself is destroyed.
 */
using FullInspector;
using UnityEngine;

[DisallowMultipleComponent ]
public class CloseUIView : ButtonWidget
{
    #region Properties

    [InspectorHeader("Настройки закрытия UIView")]
    [InspectorCategory("Action")]
    [InspectorMargin( 16 )]
    public GameObject UIView = null;

    [InspectorCategory("Action")]
    public MageAppUIViewMode UIViewMode = MageAppUIViewMode.None;

    [InspectorCategory("Action")]
    public bool callUnloadAssets = false;

    [InspectorCategory("Action")]
    [InspectorComment( CommentType.Info , "Обрабатывать Esc" )]
    public bool isHookEsc = false;

    [InspectorComment(CommentType.Info , "Эффект перехода")]
    [InspectorCategory("Action")]
    public bool fading = false;

    [InspectorCategory("Action")] 
    [InspectorShowIf("fading")]
    public float fadingOutTime = 0.5f;

    [InspectorCategory("Action")] 
    [InspectorShowIf("fading")]
    public float fadingInTime = 0.5f;
    #endregion

    /// <summary>
    /// Optional hook called with this component just before closeUIView is broadcast, on both the
    /// plain and the fading path.
    /// </summary>
    public System.Action<MonoBehaviour> beforePrefabCloseEvent = null; 
    
    #region MonoBehaviour

    protected override void DoAwake()
    {
        // Without an assigned target the direct parent object is the one closed, which requires
        // this object to have a parent.
        if (this.UIView == null)
        {
            this.UIView = this.transform.parent.gameObject;//ошибка. Расширить парент вручную
        }
    }
    
    protected void OnAction()
    {
        if (this.UIView != null)
        {
            // Clearing the field makes later touches return early in DoTouch, so a second close
            // does nothing.
            GameObject.Destroy(this.UIView);UIView = null;
        }
    }
    
    protected override bool DoBreakTouch()
    {
        // Adds a breakCloseUIView broadcast, carrying the mode, whenever the base class reports
        // the touch as broken.
        var ret = base.DoBreakTouch();
        
        if (ret && Messenger.eventTable.ContainsKey( AppState.EventTypes.breakCloseUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.breakCloseUIView , UIViewMode);
        }
 
        return ret;
    }
    
    protected override void DoTouch()
    {
        if (this.UIView == null)
        {
            return;
        }

        if ( !fading )
        {
            if ( beforePrefabCloseEvent != null )
            {
                beforePrefabCloseEvent( this );
            }

            if ( Messenger.eventTable.ContainsKey( AppState.EventTypes.closeUIView ) )
            {
                Messenger.Broadcast( AppState.EventTypes.closeUIView, UIViewMode );
            }

            OnAction();

            if ( Messenger.eventTable.ContainsKey( AppState.EventTypes.afterCloseUIView ) )
            {
                Messenger.Broadcast( AppState.EventTypes.afterCloseUIView, UIViewMode );
            }
            return;
        }

        // fading
        if ( beforePrefabCloseEvent != null )
        {
            beforePrefabCloseEvent( this );
        }

        if ( Messenger.eventTable.ContainsKey( AppState.EventTypes.closeUIView ) )
        {
            Messenger.Broadcast( AppState.EventTypes.closeUIView, UIViewMode );
        }

        widgetSettings.canExecute = false;
        // The previous lock value and the mode are captured now. The callback then restores the
        // lock to what it was instead of clearing it, and broadcasts the mode as it was at touch
        // time.
        var lockState = GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets;
        var mode = UIViewMode;
        GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = true;
        MgScreenFaderController.Run( Mage.Effects.MageAppFadingMode.OutContinued , fadingOutTime );

        // With fadingOutTime 0.5 the view is destroyed 0.7 s after the touch, and fade-in begins
        // right after afterCloseUIView.
        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback( fadingOutTime + 0.2f
                , () =>
                {
                    widgetSettings.canExecute = true;
                    GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = lockState;

                    OnAction();
                    
                    if ( Messenger.eventTable.ContainsKey( AppState.EventTypes.afterCloseUIView ) )
                    {
                        Messenger.Broadcast( AppState.EventTypes.afterCloseUIView , mode );
                    }
                    MgScreenFaderController.Run( Mage.Effects.MageAppFadingMode.In , fadingInTime );
                }
                )
        );
    }

    protected override void DoDestroy()
    {
        if (callUnloadAssets)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Polled every frame. Escape is ignored while a parental gate is shown; otherwise all input is
    /// reset for the frame and Touch is invoked as for a tap.
    /// </summary>
    private void Update()
    {
        if ( !isHookEsc )
        {
            return;
        }

        if ( Input.GetKeyUp( KeyCode.Escape ) )
        {
            UnityEngine.Debug.Log("KeyCode.Escape closeuiview");
            if ( !GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
            {
                UnityEngine.Input.ResetInputAxes();
                Touch();
            }
        }
    }
    
    #endregion
}
