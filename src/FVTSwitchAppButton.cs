/*
 * Button that, after a delayed setup, listens to screen-wide TouchKit gestures and raycasts each
 * tap against its own collider. A tap on the button broadcasts fvtAction OpenApp. A tap elsewhere
 * broadcasts CloseUIView, or quits the application when no one listens. While untouched, a
 * coroutine replays the touchEffect wobble at random intervals. The first touch that enters the
 * screen sets _isLeaveTouch, which stops the wobble and leaves the button at the selected scale.
 * OnDestroy removes both recognizers and restores the saved multi-touch setting.
 */
using UnityEngine;

/// <summary>
/// Кнопка для перехода в полную версию приложения
/// </summary>
[RequireComponent( typeof(Collider) )]
[DisallowMultipleComponent]
public class FVTSwitchAppButton : MonoBehaviour
{
    #region Data
    
    /// <summary>
    /// Minimum idle seconds before each wobble. Each wait is drawn from inactivityTime to
    /// inactivityTime + 2.1, for example 2 to 4.1 s with the default.
    /// </summary>
    public float inactivityTime = 2f;
    public bool enabledEffect = true;

    [Header("Wobble effect кнопки:")]
    public TouchEffectParameters touchEffect = new TouchEffectParameters();

    #endregion
    
    #region Data
    
    private float _startTime = 0;

    private Vector3 _initialScale = Vector3.one;

    private TKTapRecognizer _recognizerTap = null;
    private TKAnyTouchRecognizer _recognizer = null;
    /// <summary>
    /// Multi-touch setting as it was before setup forced it on; OnDestroy restores it.
    /// </summary>
    private bool __multiTouchState = false;

    /// <summary>
    /// Once set, later recognized taps are ignored, so the close broadcast or quit happens at most
    /// once.
    /// </summary>
    private bool _isDestroying = false;
    private bool _isLeaveTouch = false;

    private Vector2 _mousePos2D = Vector2.zero;
    private Vector3 _mousePos3D = Vector3.zero;
    private Collider _collider = null;
    private Ray _ray;

    /// <summary>
    /// True while the wobble loop runs, which also blocks a second loop from starting;
    /// onEnteredEvent clears it so the loop ends after its current wait.
    /// </summary>
    private bool __asyncReaction = false;

    #endregion
    
    public UnityEngine.Camera workCamera;
    
    #region Routine
    
    private System.Collections.IEnumerator AsyncInitRecognizer()
    {
        if (_recognizerTap != null)
        {
            yield break;
        }
        
        // Recognizers are created only after two frames have passed, and not at all if they
        // already exist.
        yield return null;
        yield return null;

        this.__multiTouchState = UnityEngine.Input.multiTouchEnabled;
        UnityEngine.Input.multiTouchEnabled = true;

        // Both recognizers cover the whole screen; the raycast in the tap handler decides whether
        // a tap hit the button.
        TKRect boundary = new TKRect(0f , 0f , Screen.width , Screen.height );

        this._recognizer = new TKAnyTouchRecognizer(boundary);
        this._recognizer.onEnteredEvent += r =>
        {
            _isLeaveTouch = true;
            __asyncReaction = false;
        };

        this._recognizerTap = new TKTapRecognizer( 0.7f , 6f);
        this._recognizerTap.boundaryFrame = boundary;
        this._recognizerTap.gestureRecognizedEvent += r =>
        {
            if (this._isDestroying)
            {
                return;
            }
            
            this._mousePos2D = r.touchLocation();
            this._mousePos3D = new Vector3(_mousePos2D.x, _mousePos2D.y , 0);
            this._ray = workCamera.ScreenPointToRay(_mousePos3D);

            RaycastHit hit;
            //попадание в кнопку (попадание во внешний коллайдер-триггер)
            if ( _collider.Raycast(this._ray , out hit , 10000f) )
            {
                if (r.state == TKGestureRecognizerState.Recognized)
                {
                    _isLeaveTouch = true;
                    MgAudioHelper.Click(1f, null);    
                    //открыть полную версию
                    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.fvtAction))
                    {
                        Messenger.Broadcast(AppState.EventTypes.fvtAction, FVTAction.OpenApp);
                    }
                }                             
                return;
            }
            
            //попадание вне кнопки (попадание во внутренний коллайдер-колайдер скрипта "FVTSwitchAppController")
            if (r.state == TKGestureRecognizerState.Recognized)
            {
                _isDestroying = true;
                _isLeaveTouch = true;
                //закрыть UIView кнопки
                if (Messenger.eventTable.ContainsKey(AppState.EventTypes.fvtAction))
                {
                    Messenger.Broadcast(AppState.EventTypes.fvtAction, FVTAction.CloseUIView);
                }
                else
                {
                    Application.Quit(); 
                }
            }                                             
        };
       
        TouchKit.addGestureRecognizer(_recognizerTap);
        TouchKit.addGestureRecognizer(_recognizer);

        this._recognizer.enabled = true;
        this._recognizerTap.enabled = true;
    }
    
    private System.Collections.IEnumerator AsyncReactionEffect()
    {
        if (this.__asyncReaction)
        {
            yield break;
        }
        
        this.__asyncReaction = true;
        bool isReaction = false;
            
        while (this.__asyncReaction)
        {
            // A new random delay is drawn for each wobble, so successive wobbles are spaced
            // unevenly.
            float delay = Random.Range(this.inactivityTime, this.inactivityTime + 2.1f);
            yield return new WaitForSeconds(delay); 
            
            this._startTime = Time.time;
            isReaction = true;
            
            while ( isReaction && !_isLeaveTouch )
            {
                Vector3 scale = Vector3.Scale(this._initialScale, this.touchEffect.extraScale);
                // t is normalized time; for example, 0.25 s into a 0.5 s duration gives 0.5. The
                // loop ends when WobbleReaction returns false or a touch arrives.
                float t = (Time.time - this._startTime) / this.touchEffect.duration;  
            
                isReaction = touchEffect.WobbleReaction(t , ref scale);
                if (isReaction)
                {
                    transform.localScale = scale;
                }

                yield return null;
            }   

            isReaction = false;
            // After a touch the button keeps touchEffect.selectedScale; otherwise it returns to
            // the scale captured in Awake.
            if (_isLeaveTouch)
            {
                transform.localScale = this.touchEffect.selectedScale;
            }
            else
            {
                transform.localScale = this._initialScale;         
            }
        } 
    }
    
    #endregion
    
    #region MonoBehaviour

    private void Awake()
    {
        _initialScale = transform.localScale;
        _collider = GetComponent<Collider>();

        // Falls back to the first listed camera when none is assigned in the inspector.
        if (workCamera == null && UnityEngine.Camera.allCamerasCount >= 1)
        {
            workCamera = UnityEngine.Camera.allCameras[0];
        }
        
        StartCoroutine(AsyncInitRecognizer() );

        if (enabledEffect)
        {
            StartCoroutine(AsyncReactionEffect());    
        }    
    }
    
    private void OnDestroy()
    {
        // Restores the value saved in AsyncInitRecognizer before TouchKit recognizers are removed.
        Input.multiTouchEnabled = __multiTouchState;

        if (this._recognizer != null)
        {
            TouchKit.removeGestureRecognizer(this._recognizer);    
        }
		
        if (this._recognizerTap != null)
        {
            TouchKit.removeGestureRecognizer(this._recognizerTap);  
        }

        this._recognizer = null;
        this._recognizerTap = null;
    }

    #endregion
}
