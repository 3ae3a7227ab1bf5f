/*
 * Loads, places and wires up the parental gate prefab from Resources, and lets callers close it
 * again. Every CreateUIView variant refuses while AppState reports a gate as shown. Otherwise it
 * loads the prefab from the language- and orientation-dependent uri, falls back to safeUri, and
 * instantiates the result. It then attaches the success callback, plus an optional reject
 * callback, to the prefab's BaseParentalGateController, broadcasts pgShowUIView with the outcome,
 * and fires the PlayMaker open event on success. The overloads differ in placement: in front of
 * Camera.main with a camera-derived scale, at a given position, with a given scale, or parented to
 * another object. _uiView keeps the last instance so CloseUIView can reject it.
 */
using UnityEngine;

public class ParentalGateService : IParentalGateService
{
    #region Uri

    /// <summary>
    /// Base Resources path; uri and safeUri append suffixes to it.
    /// </summary>
    private const string UriParentalPrefab                      = "UI/ParentalGateUIView";
            
    #endregion

    #region Data

    /// <summary>
    /// Holds the loaded prefab briefly, then the instantiated copy. After a failed load it is null,
    /// so CloseUIView returns false.
    /// </summary>
    private GameObject _uiView   = null;

    #endregion

    #region ctor

    public ParentalGateService()
    {
    }

    #endregion

    #region Properties
        
    /// <summary>
    /// Gets the safe URI of and asset
    /// </summary>
    private string safeUri
    {
        // Depends on orientation only: landscape (width > height) uses the base path, while
        // portrait and square screens add the portrait suffix. Used when the language-specific
        // path has no asset.
        get
        {
            string uriPath = UriParentalPrefab;

            if (Screen.width > Screen.height )
            {
                return uriPath;
            }
            else
            {
                return uriPath + AppConfig.sufixToPortrait;
            }
                    
        }
    }

    /// <summary>
    /// Gets the URI of and assets
    /// </summary>
    private string uri
    {
        get
        {
            var lang    = GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang;
            var uriPath = UriParentalPrefab;
                    
            // Languages other than en and ru share one universal asset set. For example, a
            // portrait screen in another language yields base path + universal suffix + portrait
            // suffix.
            if (( lang != MageAppUILang.en ) &&
                ( lang != MageAppUILang.ru ) )
            {
                uriPath += AppConfig.sufixToUniAssets;
            }

            if (Screen.width > Screen.height )
            {
                    return uriPath;
            }
            else
            {
                return uriPath + AppConfig.sufixToPortrait;
            }
        }
    }

    #endregion
    #region Methods
        
    public bool CreateUIView(System.Action<MonoBehaviour> parentalGateSuccess)
    {
        // Only one gate at a time: returns false without loading anything or broadcasting.
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
                
        var maincamera  = Camera.main;

        // Resources.Load returns null when no asset of this type exists at the path, which
        // triggers the safeUri fallback.
        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                 = GameObject.Instantiate(_uiView);
            // Placed one unit along world forward from the main camera. The prefab's own scale is
            // then multiplied by the factor MgCommonUtils.ScaleUnitToPoint computes for that
            // camera.
            _uiView.transform.position  = maincamera.transform.position + Vector3.forward;
                
            _uiView.transform.localScale = MgCommonUtils.ScaleUnitToPoint(maincamera) * _uiView.transform.localScale;

            // The prefab must carry a BaseParentalGateController, since its result is used
            // directly.
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
        }
                
        // Listeners receive false as well as true, so a failed load is announced too.
        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
            
        if (isShow)
        {
            // PlayMaker FSMs are notified only when a gate actually appeared.
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
            
        return isShow;
    }
        
    public bool CreateUIView(System.Action<MonoBehaviour> parentalGateSuccess , Vector3 positionUIView )
    {
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
                
        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                 = GameObject.Instantiate(_uiView);
            // Position is taken as given, and the prefab's own scale is kept, unlike in the
            // camera-placed overload.
            _uiView.transform.position  = positionUIView;

            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
        }


        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
                         
        if (isShow)
        {
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
                
        return isShow;
    }

    public bool CreateUIView(System.Action<MonoBehaviour> parentalGateSuccess , Vector3 positionUIView , Vector3 localScaleUIView )
    {
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
                
        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                     = GameObject.Instantiate(_uiView);
            _uiView.transform.position  = positionUIView;
            // Scale is replaced outright rather than multiplied.
            _uiView.transform.localScale  = localScaleUIView;

            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
        }


        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
                         
        if (isShow)
        {
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
                
        return isShow;
    }

    public bool CreateUIView(System.Action<MonoBehaviour>  parentalGateSuccess , System.Action<MonoBehaviour> parentalGateReject )
    {
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
                
        var maincamera  = Camera.main;

        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                     = GameObject.Instantiate(_uiView);
            _uiView.transform.position  = maincamera.transform.position + Vector3.forward;

            _uiView.transform.localScale = MgCommonUtils.ScaleUnitToPoint(maincamera) * _uiView.transform.localScale;

            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
            
            // The reject callback is optional here, while the success callback is always attached.
            if (parentalGateReject != null)
            {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        

        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
                
        if (isShow)
        {
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
                
        return isShow;
    }

    public bool CreateUIView(System.Action<MonoBehaviour>  parentalGateSuccess , System.Action<MonoBehaviour> parentalGateReject ,Vector3 positionUIView ,Vector3 localScaleUIView)
    {
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
                
        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                     = GameObject.Instantiate(_uiView);
            _uiView.transform.position  = positionUIView;
            _uiView.transform.localScale = localScaleUIView;

            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
            
            if (parentalGateReject != null)
            {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        

        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
                
        if (isShow)
        {
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
                
        return isShow;
    }

    /// <summary>
    /// With no parent this delegates to the camera-placed overload with the reject callback. With a
    /// parent, the gate becomes its child at local position (0, 0, -1) with unit local scale.
    /// </summary>
    public bool CreateUIView2(System.Action<MonoBehaviour> parentalGateSuccess , GameObject parentUIView = null , System.Action<MonoBehaviour> parentalGateReject = null)
    {
        if (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowParentalGate )
        {
            return false;
        }
        
        if (parentUIView == null )
        {
            return CreateUIView(parentalGateSuccess, parentalGateReject);
        }
                
        _uiView = Resources.Load<GameObject>(uri);

        if (_uiView == null)
        {
            _uiView = Resources.Load<GameObject>(safeUri);
        }
                    
        if (_uiView != null)
        {
            _uiView                     = GameObject.Instantiate(_uiView);
            // Assigning parent keeps the world position, but the localPosition line that follows
            // overrides it.
            _uiView.transform.parent    = parentUIView.transform;
            _uiView.transform.localPosition = Vector3.back ;
            _uiView.transform.localScale = Vector3.one;

            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent +=
                parentalGateSuccess;
            
            if (parentalGateReject != null)
            {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        

        var isShow = _uiView != null;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.pgShowUIView))
        {
            Messenger.Broadcast(AppState.EventTypes.pgShowUIView, isShow);
        }
                
        if (isShow)
        {
            PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
        }
                
        return isShow;
    }
        
    /// <summary>
    /// Closes by rejecting through the controller, so any reject callback attached at creation
    /// runs. Returns false when nothing was created or the instance has no controller.
    /// </summary>
    public bool CloseUIView()
    {
        if (_uiView == null)
        {
            return false;

        }

        var parentalGateController = _uiView.GetComponent<BaseParentalGateController>();
                
        if (parentalGateController == null)
        {
            return false;
        }
 
        parentalGateController.RejectParentalGate();
        return true;
    }
        

    #endregion
}
