/*
 * Loads a UIView prefab from Resources and places a copy under a UI container when the button is
 * touched, optionally behind a parental gate and a screen fade. DoTouch sets modeUIView in
 * AppState.UIViewMode and announces beforeCreateUIView. OnAction then either calls DoAction at
 * once, or fades out, calls DoAction and fades back in while the button is disabled. DoAction
 * loads the prefab lazily and broadcasts showUIView with whether loading worked. The mode bit is
 * cleared by a matching closeUIView event or by cancelling the gate.
 */
using FullInspector;
using Mage.Effects;
using UnityEngine;

[DisallowMultipleComponent]
public class SupportButton : ButtonWidget
{
    [InspectorHeader("Настройки создания UIView")]

    /// <summary>
    /// Элемент иерархии Unity, к которому будет прикреплен префаб при нажатии (Например - UICOntainer)
    /// </summary>
    [InspectorName("UIContainer")]
    [InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
    [InspectorCategory("Action")]
    public GameObject UIContainer;

    /// <summary>
    /// Режим отображения UIView
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.None, "Режим отображения UIView")]
    public MageAppUIViewMode modeUIView;

    /// <summary>
    /// Плавная смена страниц
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorComment(CommentType.None, "Эффект перехода")]
    public bool fading;

    /// <summary>
    /// Cached prefab. It stays null while loading fails, so every later touch retries the load.
    /// </summary>
    private GameObject _handleView;

    /// <summary>
    /// Set in DoAwake. DoTouch and OnCloseUIView read it, so they rely on Awake having run first.
    /// </summary>
    private AppState _appState;

    /// <summary>
    /// Автоматическое присоединение элемента UIContainer из иерархии Unity
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorName("Auto Bind UIContainer")]
    public bool autoBindUIContainer = true;

    /// <summary>
    /// Путь к загружаемому UIView
    /// </summary>
    [InspectorCategory("Action")]
    public string uriUIView = "UI/AboutMelrovik";

    /// <summary>
    /// расположение UIView
    /// </summary>
    [InspectorName("Position UIView")]
    [InspectorTooltip("Относительно родительский объект UIContainer")]
    [InspectorCategory("Action")]
    [InspectorShowIf("isUIContainer")]
    public Vector3 positionUIView = Vector3.zero;

    /// <summary>
    /// расположение UIView
    /// </summary>
    [InspectorName("Scale UIView")]
    [InspectorTooltip("Относительно родительский объект UIContainer")]
    [InspectorCategory("Action")]
    [InspectorShowIf("isUIContainer")]
    public Vector3 scaleUIView = Vector3.one;

    /// <summary>
    /// расположение UIView
    /// </summary>
    [InspectorName("Rotation UIView")]
    [InspectorTooltip("Относительно родительский объект UIContainer")]
    [InspectorCategory("Action")]
    [InspectorShowIf("isUIContainer")]
    public Quaternion rotationUIView = Quaternion.identity;

    [InspectorCategory("Action")]
    [InspectorShowIf("fading")]
    public float fadingOutTime = 0.5f;

    [InspectorCategory("Action")]
    [InspectorShowIf("fading")]
    public float fadingInTime = 0.5f;

    /// <summary>
    /// Drives the InspectorShowIf on the placement fields. They are shown when a container is
    /// assigned or will be searched for at awake.
    /// </summary>
    private bool isUIContainer
    {
        get
        {
            return UIContainer != null || autoBindUIContainer;
        }
    }

    //Ленивая загрузка UIView
    GameObject GetHandleUIView()
    {
        if (_handleView != null)
        {
            return _handleView;
        }

        //В Lite режиме - используется UIView_MarketLite - иначе версия полнофункционального магаза
        if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Lite)
        {
            // With uriUIView "UI/AboutMelrovik" this gives "UI/AboutMelrovikLite", because
            // Enum.GetName returns the member name "Lite".
            var uri = uriUIView + System.Enum.GetName(typeof(MageAppType), MageAppType.Lite);
            _handleView = Resources.Load<GameObject>(uri);
            //Если в LiteMode не удалось загрузить - то пытаемся загрузить UIView по умолчанию
            if (_handleView == null)
            {
                // A Lite build without its own prefab falls back to the shared path.
                _handleView = Resources.Load<GameObject>(uriUIView);
            }
        }
        else
        {
            _handleView = Resources.Load<GameObject>(uriUIView);
        }

        return _handleView;
    }


    private void OnCloseUIView(MageAppUIViewMode mode)
    {
        // Every SupportButton listens to closeUIView, so each one clears only its own mode bit.
        if (mode != modeUIView)
            return;

        _appState.UIViewMode &= ~modeUIView;
    }

    #region Override
    protected override void DoAwake()
    {
        base.DoAwake();
        _appState = AppState.Instance;
        Messenger.AddListener<MageAppUIViewMode>(AppState.EventTypes.closeUIView, OnCloseUIView);

        // An assigned UIContainer takes precedence. Otherwise the object named
        // AppConfig.nameUIContainer is looked up once, and the field stays null if no such object
        // exists.
        if (UIContainer == null && autoBindUIContainer)
        {
            UIContainer = GameObject.Find(AppConfig.nameUIContainer);
        }
    }

    protected override bool DoBreakTouch()
    {
        // This runs inside the base Touch before its touch-effect check. Clearing isTouchEffect
        // therefore sends every touch down the synchronous branch, where DoTouch runs at once and
        // the touch counts as complete.
        widgetSettings.isTouchEffect = false;
        return !widgetSettings.canExecute;
    }

    /// <summary>
    /// Отображает экранную заставку перехода и ссылает ивент загрузки UIView
    /// </summary>
    protected void DoAction()
    {
        if (_handleView == null)
        {
            _handleView = GetHandleUIView();
        }

        // The result is broadcast either way, so listeners learn whether the view was created.
        bool isLoad = _handleView != null;

        //Генерирует событие по которому должен вставится UIView
        if (isLoad)
        {
            var gView = Instantiate(_handleView);
            // Without a container, the copy stays at the scene root with the prefab's own
            // transform.
            if (UIContainer)
            {
                // Each call overwrites positionUIView with these fixed coordinates before they are
                // applied as the local position.
                positionUIView.z = -7f;
                positionUIView.x = -41f;
                positionUIView.y = 70f;

                gView.transform.parent = UIContainer.transform;
                gView.transform.localPosition = positionUIView;
                gView.transform.localRotation = rotationUIView;
                gView.transform.localScale = scaleUIView;
            }
        }

        //Отображение UIView
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.showUIView))
        {
            Messenger.Broadcast<MageAppUIViewMode, bool>(AppState.EventTypes.showUIView, modeUIView, isLoad);
        }
    }

    //Промежуточный коллбэк для фейда
    protected void OnAction()
    {
        // Without fading, the view is created within this call and the button is never disabled.
        if (fading == false)
        {
            DoAction();
            return;
        }

        // The canExecute setter also disables the collider, so new touches are blocked until the
        // final wait ends.
        widgetSettings.canExecute = false;

        //Подготавливаем к затемнению
        MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fadingOutTime);

        //Показ UIView после затемнения
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f,
            () =>
            {
                DoAction();
                MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);

                // Re-enabling waits a further 1, and after that fadingInTime, so the button stays
                // blocked until the fade-in is over.
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(1,
                () =>
                {
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingInTime, 
                        () => {
                            widgetSettings.canExecute = true; 
                        }));
                }));
            }));
    }

    /// <summary>
    /// Пытается загрузить UIView
    /// </summary>
    protected override void DoTouch()
    {
        // The bit is set before the gate opens, so the mode already counts as active while the
        // gate is shown. The cancel callback removes it again.
        _appState.UIViewMode |= modeUIView;

        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.beforeCreateUIView))
        {
            Messenger.Broadcast<MageAppUIViewMode>(AppState.EventTypes.beforeCreateUIView, modeUIView);
        }

        if (widgetSettings.parentalGate)
        {
            _appState.parentalGateSvc.CreateUIView(
               (m) =>
               {
                   OnAction();
               },
               (m) => {
                   //Снимаем запрет Touch - после закрытия попапа с запросом родительского ввода
                   _appState.UIViewMode &= ~modeUIView;

                   // Lets listeners undo what they prepared on beforeCreateUIView.
                   if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cancelCreateUIView))
                   {
                       Messenger.Broadcast<MageAppUIViewMode>(AppState.EventTypes.cancelCreateUIView, modeUIView);
                   }
               });
        }
        else
        {
            OnAction();
        }
    }
    #endregion
}
