/*
 * A button that opens a view. A touch sets this button's modeUIView bits in AppState.UIViewMode
 * and announces beforeCreateUIView. It can then pass a parental gate and fade the screen out.
 * After that it loads the view prefab from Resources, instantiates it under UIContainer with the
 * configured local transform and broadcasts showUIView. The mode bits are cleared when the gate is
 * cancelled or when a closeUIView message carries the same mode. Touches are ignored while a view
 * is shown, while widgets are locked and during a fade.
 */
using UnityEngine;

/// <summary>
/// Открывает UIView
/// </summary>
[DisallowMultipleComponent]
public class OpenUIView : ButtonWidget
{
	/// <summary>
	/// Контейнер для UIView
	/// </summary>
	[FullInspector.InspectorName("UIContainer")]
	[FullInspector.InspectorHeader("Настройки создания UIView")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
	public GameObject UIContainer;

	/// <summary>
	/// When UIContainer is unassigned, DoAwake looks it up by the configured container name; the
	/// lookup result may still be null.
	/// </summary>
	[FullInspector.InspectorName("Auto Bind UIContainer")]
	[FullInspector.InspectorCategory("Action")]
	public bool autoBindUIContainer = true;


	/// <summary>
	/// Расположение UIView
	/// </summary>
	[FullInspector.InspectorCategory("Action")]
	public string uriUIView = "UI/infoUIView";

	/// <summary>
	/// режим UIView
	/// </summary>
	[FullInspector.InspectorComment(FullInspector.CommentType.None, @"Режим отображения UIView")]
	[FullInspector.InspectorCategory("Action")]
	public MageAppUIViewMode modeUIView;

	/// <summary>
	/// позиция относительно UIContainer
	/// </summary>
	[FullInspector.InspectorShowIf("isUIContainer")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorName("Position UIView")]
	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	public Vector3 positionUIView = Vector3.zero;

	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("isUIContainer")]
	[FullInspector.InspectorName("Scale UIView")]
	public Vector3 scaleUIView = Vector3.one;

	/// <summary>
	/// поворот относительно UIContainer
	/// </summary>
	[FullInspector.InspectorShowIf("isUIContainer")]
	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	[FullInspector.InspectorName("Rotation UIView")]
	[FullInspector.InspectorCategory("Action")]
	public Quaternion rotationUIView = Quaternion.identity;


	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorComment(FullInspector.CommentType.None, @"Эффект перехода")]
	public bool fading = false;

	[FullInspector.InspectorShowIf("fading")]
	[FullInspector.InspectorCategory("Action")]
	public float fadingOutTime = 0.5f;

	[FullInspector.InspectorShowIf("fading")]
	[FullInspector.InspectorCategory("Action")]
	public float fadingInTime = 0.5f;

	GameObject _handleView;
	AppState _appState;

	/// <summary>
	/// Controls whether the position, rotation and scale fields show in the inspector; DoAction
	/// applies those fields only when UIContainer is non-null at that time.
	/// </summary>
	bool isUIContainer
	{
		get
		{
			return (UIContainer != null) || this.autoBindUIContainer;
		}
	}

	/// <summary>
	/// Caches the loaded prefab. In the Lite app it first tries the path with the enum name
	/// appended, so UI/infoUIView becomes UI/infoUIViewLite, and it falls back to the plain path if
	/// that load returns null.
	/// </summary>
	GameObject GetHandleUIView()
	{
		if (_handleView != null)
			return _handleView;

		if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Lite)
		{
			string uriLite = this.uriUIView + System.Enum.GetName(typeof(MageAppType), MageAppType.Lite);
			_handleView = UnityEngine.Resources.Load<GameObject>(uriLite);
			if (_handleView == null)
			{
				_handleView = UnityEngine.Resources.Load<GameObject>(this.uriUIView);
			}
		}
		else
			_handleView = UnityEngine.Resources.Load<GameObject>(this.uriUIView);

		return _handleView;
	}

	void OnCloseUIView(MageAppUIViewMode mode)
	{
		if (mode != modeUIView)
			return;

		// Removes only this button's bits and leaves other view modes set; messages for any other
		// mode value are ignored.
		_appState.UIViewMode &= ~modeUIView;
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		_appState = AppState.Instance;

		Messenger.AddListener<MageAppUIViewMode>(AppState.EventTypes.closeUIView, OnCloseUIView);
		if (UIContainer == null && autoBindUIContainer)
			UIContainer = GameObject.Find(AppConfig.nameUIContainer);
		
	}

	protected override bool DoBreakTouch()
	{
		// Matches the guard at the top of DoTouch, including the canExecute flag that OnAction
		// clears during a fade.
		return (!widgetSettings.canExecute || _appState.IsShowUIView || _appState.lockWidgets);
	}

	/// <summary>
	/// Обработка события
	/// </summary>
	protected void DoAction()
	{
		if (_handleView == null)
		{
			_handleView = GetHandleUIView();
		}

		// showUIView is broadcast even when no prefab loaded; isUI tells listeners whether a view
		// was created.
		bool isUI = _handleView != null;
		if (isUI)
		{
			GameObject goUI = GameObject.Instantiate<GameObject>(_handleView);

			if (UIContainer)
			{
				goUI.transform.parent = UIContainer.transform;
				// Local values are set after parenting, so they are relative to UIContainer.
				goUI.transform.localPosition = positionUIView;
				goUI.transform.localRotation = rotationUIView;
				goUI.transform.localScale = scaleUIView;
			}
		}
	
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.showUIView))
		{
			Messenger.Broadcast<MageAppUIViewMode, bool>(AppState.EventTypes.showUIView, modeUIView, isUI);
		}
	}

	protected void OnAction()
	{
		if (!fading)
		{
			this.DoAction();
			return;
		}

		// With the defaults of 0.5 seconds, the view is created 0.7 seconds after the touch, when
		// the fade-in starts. canExecute comes back only after two further waits, so repeat
		// touches are blocked the whole time.
		widgetSettings.canExecute = false;
		MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.OutContinued, fadingOutTime);
		this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingOutTime + 0.2f, ()=>
		{
			this.DoAction();
			MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.In, this.fadingInTime);
			this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, ()=>
			{
				this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingInTime, ()=>
				{
					widgetSettings.canExecute = true;
				}));
			}));
		}));		
	}

	protected override void DoTouch()
	{
		if (!widgetSettings.canExecute || _appState.IsShowUIView || _appState.lockWidgets)
			return;

		// The bit is set before the gate or fade starts; the gate's cancel path clears it, and
		// otherwise OnCloseUIView does.
		_appState.UIViewMode |= modeUIView;

		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.beforeCreateUIView))
		{
			Messenger.Broadcast<MageAppUIViewMode>(AppState.EventTypes.beforeCreateUIView, modeUIView);
		}

		if(this.widgetSettings.parentalGate)
		{
			this._appState.parentalGateSvc.CreateUIView((MonoBehaviour p)=>{
				this.OnAction();
			}, (MonoBehaviour r) =>{
				_appState.UIViewMode &= ~modeUIView;
				if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cancelCreateUIView))
				{
					Messenger.Broadcast<MageAppUIViewMode>(AppState.EventTypes.cancelCreateUIView, modeUIView);
				}
			});
		}
		else
		{	
			this.OnAction();
		}
	}

	protected override void DoDestroy()
	{
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.closeUIView))
		{
			Messenger.RemoveListener<MageAppUIViewMode>(AppState.EventTypes.closeUIView, OnCloseUIView);
		}
	}

}
