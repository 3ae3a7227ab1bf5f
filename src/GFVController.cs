using UnityEngine;

public class GFVController : GlobalSingletonBehaviourStd<GFVController> {

	private GameObject _gfvUIViewInstance = null;
	private MageAppUIViewMode _gfvUIViewMode = MageAppUIViewMode.None;

	#region UIView
	/// <summary>
	/// Создает UIView из соответствующего префаба предусмотреного
	/// в ресурсе Uri для полной версии
	/// </summary>
	/// <param name="parentUIView">Родительский ящик для размещения UIView</param>
	private bool CreateUIView(GameObject parentUIView)
	{
		//Только один UIView может быть активен
		if (_gfvUIViewInstance != null || _gfvUIViewMode != 0)
			return false;
		
		var gfvUIViewPrefabsUriDict = AppSettings.Instance.IAP.GetFullVersionUriPrefabs;
		var moduleUriPrefab = (gfvUIViewPrefabsUriDict).SafeGetByDefKey(AppState.Instance.CurrentLang, AppSettings.Instance.UI.DefaultLang);
		var gfvUIViewPrefab = Resources.Load(moduleUriPrefab) as GameObject;
		if (gfvUIViewPrefab == null)
            return false;

		_gfvUIViewInstance = Instantiate(gfvUIViewPrefab);
		_gfvUIViewMode = AppSettings.Instance.IAP.GetFullVersionViewMode;
        AppState.Instance.UIViewMode |= _gfvUIViewMode;
		_gfvUIViewInstance.name = gfvUIViewPrefab.name;

		if (parentUIView)
		{
			_gfvUIViewInstance.transform.parent = parentUIView.transform;
			_gfvUIViewInstance.transform.localPosition = gfvUIViewPrefab.transform.localPosition;
			_gfvUIViewInstance.transform.localScale = gfvUIViewPrefab.transform.localScale;
		}
		return true;
    }
    
    private void OnCreateUIView(GameObject parentUIView)
    {
		var result = CreateUIView(parentUIView);
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvShowUIView))
            Messenger.Broadcast<bool>(AppState.EventTypes.gfvShowUIView, result);
    }

	private bool __isclosing = false;
	/// <summary>
	/// Признак того, что в данный момент производится закрытие UIView
	/// </summary>
	public bool isClosingView { get { return __isclosing; } }

    /// <summary>
	/// Обработка события закрытия UIView
	/// </summary>
	private void OnCloseUIView()
	{
		if (__isclosing || _gfvUIViewInstance == null)
			return;
		__isclosing = true;
		var settings = AppSettings.Instance.IAP;
		if (settings.broadcastPMEvents)
			PlayMakerFSM.BroadcastEvent("MG_GFV_BEFORE_CLOSE_UIVIEW");
		//Используется паузка между 'before' событием и фактическим закрытием UIView
		//данная пауза предоставляет возможность проиграть любые анимации или проверки
		//в PlayMaker перед действительным удалением UIView
		base.StartCoroutine(MgCoroutineHelper.WaitThenCallback(settings.timeWaitBeforeClose,
			() => {
                if (ReleaseUIView()) {
				    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvAfterCloseUIView))
					    Messenger.Broadcast(AppState.EventTypes.gfvAfterCloseUIView);
				    if (settings.broadcastPMEvents)
					    PlayMakerFSM.BroadcastEvent("MG_GFV_CLOSE_UIVIEW");
                }
				__isclosing = false;
			}));
	}

	/// <summary>
	/// Удаляет открытое UIView gfv.
	/// </summary>
	public bool ReleaseUIView()
	{
		AppState.Instance.UIViewMode &= ~_gfvUIViewMode;
        var result = (_gfvUIViewMode != 0);
		
		_gfvUIViewMode = MageAppUIViewMode.None;
		if(_gfvUIViewInstance != null)
		{
			Destroy(_gfvUIViewInstance);
			_gfvUIViewInstance = null;
		}
        return result;
	}
	#endregion UIView
	
	#region Unity callbacks
	protected override void DoAwake()
	{
        Messenger.AddListener<GameObject>(AppState.EventTypes.gfvCreateUIView, OnCreateUIView);
        Messenger.AddListener(AppState.EventTypes.gfvCloseUIView, OnCloseUIView);
	}

	protected override void DoDestroy()
	{
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvCreateUIView))
		    Messenger.RemoveListener<GameObject>(AppState.EventTypes.gfvCreateUIView, OnCreateUIView);
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvCloseUIView))
		    Messenger.RemoveListener(AppState.EventTypes.gfvCloseUIView, OnCloseUIView);
	}
	#endregion Unity callbacks
}
