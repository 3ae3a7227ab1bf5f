using System.Linq;
using UnityEngine;

/// <summary>
/// Компонент переключения в другое приложение.
/// </summary>
public class FVTSwitchAppController : GlobalSingletonBehaviourStd< FVTSwitchAppController >
{
    #region Static data
    
    //признак, что первый запуск для рестаунтуемого сцен
    private static bool __firstRun = true;
    
    #endregion
    
    #region Data
    
    //URL для перехода
    private string _afvUrl = string.Empty;
    //UIView
    private GameObject _uiView = null;
    
    #endregion
    
    #region Routine

    /// <summary>
    /// Перезапуск приложения
    /// </summary>
    private void RestartLevel()
    {
        if (__firstRun)
        {
            __firstRun = false;
        }
        
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.sysRestartApp) )
        {
            Messenger.Broadcast(AppState.EventTypes.sysRestartApp);
        }

        this.CleanAppObject();    
        
        var tmpCameraObject = new GameObject("TmpCamera", new System.Type[] { typeof(Camera) }  );
        var tmpCamera                       = tmpCameraObject.GetComponent<Camera>();
        tmpCamera.cullingMask               = 0;
        tmpCamera.backgroundColor           = Color.white;
        
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(3 ,
        () =>
        {
            if (tmpCamera != null)
            {
                tmpCamera.gameObject.SetActive(false);
                Destroy(tmpCamera);tmpCamera = null;
            }
                
            GlobalSingletonBehaviourStd<AppState>.Instance.ResetState();

            //перезаускаем проект
            UnityEngine.Application.LoadLevel(0);
        }  ));                                                                   
    }
    
    /// <summary>
    /// Очистка приложения перед запуском Lite-версии. 
    /// </summary>
    private void CleanAppObject()
    {
        
        var transforms = UnityEngine.Object.FindObjectsOfType<Transform>();
        if (transforms == null)
        {
            return;
        }
            
        var rootObjects = transforms
            .Where(item => item.parent == null 
                        && item.gameObject != this.gameObject 
                        && item.gameObject.name != "prime[31]"
                        && item.gameObject.name != "MessengerHelper"
                        && item.gameObject.name != "_TaskManager"
                        && item.gameObject.name != "MobileAppTracker"
                        && !item.gameObject.name.StartsWith(AppConfig.prefixAutoObject))
            .Select(item => item.gameObject).ToArray();
        
        if (rootObjects != null )
        {
            for (int i = 0, max = rootObjects.Length; i < max; i++)
            {
                rootObjects[i].SetActive(false);
                Destroy(rootObjects[i]);rootObjects[i] = null;
            }
        }
    }
    
    /// <summary>
    /// Контроллер трекинга демо-версии, фильтр по установке и создание UI-интерфейса.
    /// </summary>
    /// <param name="waitFrames"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator AsyncTrackApp(int waitFrames)
    {
        //защита, так как может быть двойной вызов
        if (_uiView != null)
        {
            yield break;
        }
        
        //установлена полная версия
        if (!SysUtilsProxy.AppIsInstalled( this._afvUrl ) )
        {
            yield break;
        }

        int i = 0;
        while (i < waitFrames)
        {
            yield return null;
            ++i;
        }        
        
        this.CleanAppObject();
        yield return null;
        
        this.DoCreateUIView();
    }
    
    #endregion

    #region API
    
    /// <summary>
    /// Действия интерфейса холдера по сценарию.
    /// </summary>
    private void OnAction(FVTAction action)
    {
        switch (action)
        {
            case FVTAction.CreateUIView:
                StartCoroutine(this.AsyncTrackApp(1));
            break;
            //закрыть UIView
            case FVTAction.CloseUIView: 
                DoCloseUIView();
            break;
                //открыть полную версию
            case FVTAction.OpenApp:     
                DoOpenApp();
            break;
                
            default: 
                Debug.LogError("FVTSwitchAppController:OnAction not support " + action);
            break;
        }
    }

    /// <summary>
    /// Создание UI-интерфейса.
    /// </summary>
    private void DoCreateUIView()
    {
        if (this._uiView != null )
        {
            return;
        }
        string uri = "UI/SwitchAppUIView";
        if (Screen.width < Screen.height )
        {
            uri += AppConfig.sufixToPortrait;
        }
        
        var res = Resources.Load(uri);
        if (res == null)
        {
            return;
        }
        
        _uiView = UnityEngine.Object.Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
        if (_uiView == null)
        {
            DoCloseUIView();
        }
    }
    
    /// <summary>
    /// Закрытие UIView и возврат в демо-версию без трекинга .
    /// </summary>
    private void DoCloseUIView()
    {
        //закрытие UIView
        _uiView = null;
        this.RestartLevel();        
    }
    
    /// <summary>
    /// Открытие полной версии приложения.
    /// <para> Приложение должно быть установлено, иначе закрываем UIView.</para>
    /// </summary>
    private void DoOpenApp()
    {
        if (SysUtilsProxy.AppIsInstalled( this._afvUrl ) )
        {
            SysUtilsProxy.OpenApp(this._afvUrl, true);  
        }
        else
        {
            DoCloseUIView();
        }
    }
    
    #endregion
    
    #region MonoBehaviour
    
    /// <summary>
    ///  Awake.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        
        var afvId = AppSettings.Instance.appInfo.FullVersionAppId;
        //не указано значение ID FullVersion приложения в файле настроек
        if ( string.IsNullOrEmpty(afvId) || afvId.Length < 9 )
        {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
        
        Messenger.AddListener<FVTAction>(AppState.EventTypes.fvtAction , this.OnAction);
        this._afvUrl = AppSettings.Instance.appInfo.GetFullVersionAppUrl();

        //Защита от жесткого рестарта
        if (__firstRun && SysUtilsProxy.AppIsInstalled(this._afvUrl) )
        {
            StartCoroutine(this.AsyncTrackApp(5));
        } 
    }
    
    /// <summary>
    /// Освобождение ресурсов.
    /// </summary>
    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.fvtAction))
        {
            Messenger.RemoveListener<FVTAction>(AppState.EventTypes.fvtAction, this.OnAction);
        }
            
        __firstRun = true;
        base.DoDestroy();
    }
    
    /// <summary>
    /// Необходимо сбасывать флаг при переключении в другоу программу, что бы делать рестарт.
    /// </summary>
    /// <param name="pauseStatus"> Флаг для проверки.</param>
    private void OnApplicationPause(bool pauseStatus)
    {
        //закрытие флага необходимо для рестаунта приложения, когда выключаем ее
        if (pauseStatus)
        {
            return;
        }

        if (SysUtilsProxy.AppIsInstalled(this._afvUrl ) )
        {
           StartCoroutine(this.AsyncTrackApp(0));
        }
        else if (_uiView != null)
        {
            this.DoCloseUIView();
        }  
    }
    
    #endregion
}
