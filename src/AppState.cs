#region Using Directives

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

/// <summary>
/// Основные состояния игровых объектов сцены.
/// Singleton реализован через класс GlobalSingletonBehaviourStd.
/// </summary>
public class AppState : GlobalSingletonBehaviourStd<AppState>
{
    public static class EventTypes
    {
        /// <summary>
        /// Переход по Ad (AppImpression) шаблону приложения.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>enabled</term><description>enabled</description></item>
        /// <item><term>complete</term><description>complete</description></item>
        /// <item><term>failure</term><description>failure</description></item>
        /// </list>
        /// </summary>
        public const string adChangeStateAppLink = "mg_adChangeStateAppLink";
        /// <summary>
        /// Реакция на возможность корректировки размера камеры.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>enabled</term><description>enabled</description></item>
        /// <item><term>apply</term><description>apply</description></item>
        /// </list>
        /// </summary>
        public const string uiCameraSizeToUIView = "mg_uiCamSizeToUIView";
        /// <summary>
        /// Активизировать активные объекты главного сценария.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>value</term><description>true/false</description></item>
        /// </list>
        /// </summary>
        public const string uiActiveMainSceneObjects = "mg_uiActiveMSObjects";
        /// <summary>
        /// Активировать / дезактивировать UI объекты главного сценария.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>value</term><description>true/false</description></item>
        /// </list>
        /// </summary>
        public const string uiEnableMainScenario = "mg_uiEnableMainScenario";
        /// <summary>
        /// Инициализировать затемнение перед выводом на нужный фрейм.
        /// <para />смотри: LBController
        /// </summary>
        public const string uiStartScreenFading = "mg_uiStartFading";
        /// <summary>
        /// Запустить отыгрывание эффекта затемнения.
        /// <para />смотри: LBController
        /// </summary>
        public const string uiRunScreenFading = "mg_uiRunFading";
        /// <summary>
        /// Завершить действия для смены состояния UIView.
        /// <para />смотри: LBController
        /// </summary>
        public const string uiEndScreenFading = "mg_uiEndFading";
        /// <summary>
        /// Сенсорбар: нажата кнопка активного объекта, вывести на передний план.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>index</term><description>индекс ссылки</description></item>
        /// </list>
        /// </summary>
        public const string uiSPTapActiveItem = "mg_uiSPTapActiveItem";
        /// <summary>
        /// Сенсорбар: нажата кнопка навигации для перемещения.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>scrollOffset</term><description>сдвиг по горизонтали в пикселах</description></item>
        /// </list>
        /// </summary>
        public const string uiSPTapNavItem = "mg_uiSPTapNavItem";
        /// <summary>
        /// Сенсорбар: минимизация по долгому удержанию нажатия кнопки навигации.
        /// </summary>
        public const string uiSPLongTapNavItem = "mg_uiSPLongTapNavItem";
        /// <summary>
        /// Сенсорбар: ScrollBar доведён до некоторого положения.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>value</term><description>положение ScrollBar</description></item>
        /// </list>
        /// </summary>
        public const string uiSPMoveFinished = "mg_uiSPMoveFinished";

        /// <summary>
        /// Передать управление в AppPushController по кнопкам PNS
        /// <para />смотри: AppPushController
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>Notification</term><description>IPNSNotification</description></item>
        /// </list>         
        /// </summary>
        public static readonly string pnsNotification = "mg_pnsNotification";

        /// <summary>
        /// Передача управления для перезапуска приложения
        /// <para />смотри: AppDomainController
        /// </summary>
        public static readonly string sysRestartApp = "mg_SysRestartApp";

        /// <summary>
        /// Установка текущего состояния UIView
        /// <para />смотри: AppState.UIViewMode
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>value</term><description><see cref="MageAppUIViewMode"/> enum, который может представлять комбинацию основных состояний.</description></item>
        /// </list>
        /// </summary>
        public static readonly string UIViewMode = typeof(MageAppUIViewMode).Name;

        /// <summary>
        /// Установка текущего языка (из AppSettings.Instance.UI)
        /// <para />смотри: AppState.CurrentLang
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>value</term><description><see cref="MageAppUILang"/> enum, текущий язык.</description></item>
        /// </list>
        /// </summary>
        public static readonly string langUI = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.LangUI);

        /// <summary>
        /// Перед созданием UI слоя некоторого состояния, в котором есть используемые UI элементы 2D, кнопки, меню, суб-окна
        /// После - формально созданный слой будет показан.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string beforeCreateUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.BeforeCreateUIView);
        /// <summary>
        /// Отмена создания UI слоя по некоторым условиям.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string cancelCreateUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CancelCreateUIView);
        /// <summary>
        /// События создания UI слоя, если он ещё не создан.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string createUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CreateUIView);
        /// <summary>
        /// Переключение на текущее состояние UI слоя.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string showUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.ShowUIView);
        /// <summary>
        /// UI слой запрашивает разрешение выгрузиться.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string breakCloseUIView = "break" + Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CloseUIView);
        /// <summary>
        /// UI слой выгружается.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string closeUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.CloseUIView);
        /// <summary>
        /// UI слой выгружен.
        /// <para />смотри: UIView
        /// </summary>
        public static readonly string afterCloseUIView = Enum.GetName(typeof(MageAppUIViewEvent), MageAppUIViewEvent.AfterCloseUIView);

        #region AppState.EventTypes.ParentalGate
        /// <summary>событие передаваемое в PlayMaker, аналогично MageAppUIViewEvent.ShowUIView.</summary>
        public static readonly string pgShowUIView = "mg_pgShowUIView";
        /// <summary>событие передаваемое в PlayMaker, при успешном прохождении.</summary>
        public static readonly string pgSuccess = "mg_pgSuccess";
        /// <summary>событие передаваемое в PlayMaker, при отмене прохождения.</summary>
        public static readonly string pgReject = "mg_pgReject";
        #endregion

        #region AppState.EventTypes.CrossPromotion
        /// <summary>
        /// Обновить данные по CP с удалённого сервера (выполнение/завершение).
        /// <para />смотри: CPController
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>complete</term><description>false - запуск/выполнение, true - остановка/завершение</description></item>
        /// </list>
        /// </summary>
        public static readonly string cpRemoteUpdateData = "mg_cpRemoteUpdateData";
        /// <summary>
        /// Действие по клике на значок штампа для перехода в соответствующем состоянии.
        /// <para />смотри: CPController
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>item</term><description>элемент Stamp</description></item>
        /// </list>        
        /// </summary>
        public static readonly string cpStampAction = "mg_cpStampAction";
        /// <summary>
        /// Обновить значок штампа по текущему состоянию.
        /// <para />смотри: CPController       
        /// </summary>
        public static readonly string cpStampUpdate = "mg_cpStampUpdate";

        /// <summary>
        /// Перед созданием UI слоя для CP (вешать на него функции).
        /// <para />смотри: CPUIView, событие AppState.EventTypes.beforeCreateUIView
        /// </summary>
        public static readonly string cpBeforeCreateUIView = "mg_cpBeforeCreateUIView";
        /// <summary>
        /// Отмена создания UIView для CP по некоторым условиям.
        /// <para />смотри: CPUIView, событие cancelCreateUIView
        /// </summary>
        public static readonly string cpCancelCreateUIView = "mg_cpCancelCreateUIView";
        /// <summary>
        /// Действие по созданию UI слоя для CP.
        /// <para />смотри: CPUIView, событие createUIView
        /// </summary>
        public static readonly string cpCreateUIView = "mg_cpCreateUIView";
        /// <summary>
        /// Вывести UI слоя с CP.
        /// <para />смотри: CPUIView, событие showUIView
        /// </summary>
        public static readonly string cpShowUIView = "mg_cpShowUIView";
        /// <summary>
        /// Завершить работу с CP (CPUIView.OnCloseUIView).
        /// </summary>
        public static readonly string cpCloseUIView = "mg_cpCloseUIView";
        /// <summary>
        /// UI слой для CP выгружен (применить временный фикс на добавление/удаление пакетов).
        /// <para />смотри: CPUIView, событие AppState.EventTypes.afterCloseUIView
        /// </summary>
        public static readonly string cpAfterCloseUIView = "mg_cpAfterCloseUIView";

        #endregion

        #region AppState.EventTypes.IAPProxy
        /// <summary>
        /// Действие по возвратному переходу на некоторое состояние UIView.
        /// <para />смотри: AppSettings.FullVersionViewMode
        /// </summary>
        public static readonly string fvtAction = "mg_fvtAction";
        #endregion

        #region AppState.EventTypes.GoFullVersion
        /// <summary>
        /// Перед созданием UI слоя для GFV (вешать на него функции).
        /// <para />смотри: GFVUIView, событие AppState.EventTypes.beforeCreateUIView
        /// </summary>
        public static readonly string gfvBeforeCreateUIView = "mg_gfvBeforeCreateUIView";
        /// <summary>
        /// Отмена создания UIView для GFV по некоторым условиям.
        /// <para />смотри: GFVUIView, событие cancelCreateUIView
        /// </summary>
        public static readonly string gfvCancelCreateUIView = "mg_gfvCancelCreateUIView";
        /// <summary>
        /// Действие по созданию UI слоя для GFV.
        /// <para />смотри: GFVUIView, событие createUIView
        /// </summary>
        public static readonly string gfvCreateUIView = "mg_gfvCreateUIView";
        /// <summary>
        /// Вывести UI слоя с GFV.
        /// <para />смотри: GFVUIView, событие showUIView
        /// </summary>
        public static readonly string gfvShowUIView = "mg_gfvShowUIView";
        /// <summary>
        /// Завершить работу с GFV (GFVUIView.OnCloseUIView).
        /// </summary>
        public static readonly string gfvCloseUIView = "mg_gfvCloseUIView";
        /// <summary>
        /// UI слой для GFV выгружен (применить временный фикс на добавление/удаление пакетов).
        /// <para />смотри: GFVUIView, событие AppState.EventTypes.afterCloseUIView
        /// </summary>
        public static readonly string gfvAfterCloseUIView = "mg_gfvAfterCloseUIView";
        #endregion

        #region AppState.EventTypes.IAP

        /// <summary>
        /// Передача списка товаров для покупки
        /// <para />смотри: IAPProxyService
        /// </summary>
        public static readonly string iapRequestProductData = "mg_iapReqProduct";
        /// <summary>
        /// Передача списка товаров для покупки завершено
        /// <para />смотри: IAPProxyService
        /// </summary>
        public static readonly string iapRequestProductDataComplete = "mg_iapReqProductComplete";
        /// <summary>
        /// Действие по нажатию кнопки :«Купить», «Полная версия», «Восстановить покупку» и проч.
        /// <para />смотри: AppSettings.IAPActionData
        /// </summary>
        public static readonly string iapAction = "mg_iapAction";
        /// <summary>
        /// Завершение действия по нажатию кнопки :«Купить», «Полная версия», «Восстановить покупку» и проч.
        /// <para />смотри: AppSettings.IAPActionData
        /// </summary>
        public static readonly string iapActionComplete = "mg_iapActionComplete";
        /// <summary>
        /// Выход из бездействия сервиса в режиме, когда процедура покупки отменена
        /// </summary>
        public static readonly string iapIdleRestored = "mg_iapIdleRestored";
        /// <summary>
        /// Перед созданием UI слоя для IAP (вешать на него функции).
        /// <para />смотри: IAPUIView, событие AppState.EventTypes.beforeCreateUIView
        /// </summary>
        public static readonly string iapBeforeCreateUIView = "mg_iapBeforeCreateUIView";
        /// <summary>
        /// Отмена создания UIView для IAP по некоторым условиям.
        /// <para />смотри: IAPUIView, событие cancelCreateUIView
        /// </summary>
        public static readonly string iapCancelCreateUIView = "mg_iapCancelCreateUIView";
        /// <summary>
        /// Действие по созданию UI слоя для IAP.
        /// <para />смотри: IAPUIView, событие createUIView
        /// </summary>
        public static readonly string iapCreateUIView = "mg_iapCreateUIView";
        /// <summary>
        /// Вывести UI слоя с IAP.
        /// <para />смотри: IAPUIView, событие showUIView
        /// </summary>
        public static readonly string iapShowUIView = "mg_iapShowUIView";
        /// <summary>
        /// Завершить работу с IAP (IAPUIView.OnCloseUIView).
        /// </summary>
        public static readonly string iapCloseUIView = "mg_iapCloseUIView";
        /// <summary>
        /// Завершить действия перед выгрузкой UIVIew.
        /// </summary>
        public static readonly string iapBeforeCloseUIView = "mg_iapUIViewBeforeClose";

        /// <summary>
        /// UI слой для IAP выгружен (применить временный фикс на добавление/удаление пакетов).
        /// <para />смотри: IAPUIView, событие AppState.EventTypes.afterCloseUIView
        /// </summary>
        public static readonly string iapAfterCloseUIView = "mg_iapUIViewAfterClose";

        /// <summary>
        /// Запрос об изменении состояния IAPUIView нажатие кнопок продукта
        /// <para />смотри: UIViewIAP, IAPSettingsHolder, список кнопок
        /// </summary>
        public static readonly string iapUICommand = "mg_iapUICommand";

        /// <summary>
        /// Запрос о возможности выполнить action
        /// <para />смотри: UIViewIAP, IAPSettingsHolder, список кнопок
        /// </summary>
        public static readonly string iapUICommandCanExecute = "mg_iapUICmdCanExecute";
        /// <summary>
        /// Разблокирование продукта.
        /// <para />Параметры:
        /// <list type="bullet">
        /// <item><term>code</term><description>код продукта</description></item>
        /// <item><term>complete</term><description>true - обработка завершена</description></item>
        /// </list>
        /// </summary>
        public static readonly string iapUnlockProductComplete = "mg_iapUnlockProductComplete";
        #endregion
    }

    public static class PMEvents
    {
        #region AppState.PMEvents.GoFullVersion
        /// <summary>Действие в модуле GFV через кнопку.<para />Параметры: newValue - тип реакции.</summary>
        public const string gfvGetButtonDoTouch = "MG_GFV_BUTTON_DO_TOUCH";
        /// <summary>до закрытия UIView.</summary>
        public const string gfvBeforeCloseUIView = "MG_GFV_BEFORE_CLOSE_UIVIEW";
        /// <summary>закрытие UIView.</summary>
        public const string gfvCloseUIView = "MG_GFV_CLOSE_UIVIEW";
        #endregion

        #region AppState.PMEvents.CrossPromotion
        /// <summary>
        /// Открытие UIView для CrossPromotion.
        /// <para />смотри: CPController, FSM CrossPromotion
        /// </summary>
        public const string cpOpenUIView = "MG_CP_OPEN_UIVIEW";
        /// <summary>
        /// Закрытие UIView для CrossPromotion.
        /// <para />смотри: CPController, FSM CrossPromotion
        /// </summary>
        public const string cpCloseUIView = "MG_CP_CLOSE_UIVIEW";
        #endregion

        #region AppState.PMEvents.IAPProxy

        /// <summary>Открытие UIView для IAPProxy.<para />смотри: IAPController, FSM IAPProxy</summary>
        public const string iapOpenUIView = "MG_IAP_OPEN_UIVIEW";
        /// <summary>до закрытия UIView.<para />смотри: IAPController, FSM IAPProxy</summary>
        public const string iapBeforeCloseUIView = "MG_IAP_BEFORE_CLOSE_UIVIEW";
        /// <summary>закрытие UIView.<para />смотри: IAPController, FSM IAPProxy</summary>
        public const string iapCloseUIView = "MG_IAP_CLOSE_UIVIEW";
        /// <summary> Активная ячейка разблокирована из сервиса IAP. Для случаев не без IAP</summary>
        public const string iapUnlockProductComplete = "MG_IAP_UNLOCK_PRODUCT_COMPLETE";
        #endregion

        #region AppState.PMEvents.ParentalGate

        /// <summary>Открытие UIView для ParentalGate.<para />смотри: ParentalGateService, FSM GoFullVersion</summary>
        public const string pgOpenUIView = "MG_PG_OPEN_UIVIEW";
        /// <summary>при успешном прохождении.<para />смотри: ParentalGateService, FSM GoFullVersion</summary>
        public const string pgSuccess = "MG_PG_SUCCESS";
        /// <summary>при отмене прохождения.<para />смотри: ParentalGateService, FSM GoFullVersion</summary>
        public const string pgReject = "MG_PG_REJECT";
        /// <summary>закрытие UIView.<para />смотри: ParentalGateService, FSM GoFullVersion</summary>
        public const string pgCloseUIView = "MG_PG_CLOSE_UIVIEW";

        #endregion
    }

    private AppSettings _settings;

    [NonSerialized]
    private int _checkDUID = -1;

    [NonSerialized]
    private int _inAppPatch = -1;

    // #properties
    /// <summary> Проверять DUID и сбрасывать состояния (по умолчанию: 1) </summary>
    public int checkDUID
    {
        get
        {
            if (_checkDUID < 0)
                _checkDUID = PlayerPrefs.GetInt("mg_CheckDUID", 1);
            return _checkDUID;
        }
        set
        {
            _checkDUID = value;
            PlayerPrefs.SetInt("mg_CheckDUID", _checkDUID);
            PlayerPrefs.Save();
        }
    }

    /// <summary>Применён патч от AppImpression</summary>
    public int inAppPatch
    {
        get
        {
            if (_inAppPatch < 0)
                ReadInAppPatch();
            return _inAppPatch;
        }
    }

    /// <summary> Применить патч InApp. <para />Там могут быть самые разные команды, например, концепция полной версии </summary>
    public void ApplyInAppPatch(int patch = 1)
    {
        _inAppPatch = patch;
        PlayerPrefs.SetInt("mg_InAppPatch", _inAppPatch);
        PlayerPrefs.Save();
    }

    /// <summary> Чтение патча InApp </summary>
    public void ReadInAppPatch()
    {
        _inAppPatch = PlayerPrefs.GetInt("mg_InAppPatch", 0);
    }

    /// <summary>Сброс патча InApp</summary>
    public void ResetInAppPatch()
    {
        ApplyInAppPatch(0);
        checkDUID = 1;
    }

    /// <summary>Сервис Parental Gate</summary>
    public IParentalGateService parentalGateSvc { get; private set; }

    // Code

    protected override void DoAwake()
    {
        base.DoAwake();
        _settings = AppSettings.Instance;

        RunServices();

        Init();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
    }

    private void RunServices()
    {
        MgSvcFactory<IParentalGateService>.RegisterClass<ParentalGateService>();
        parentalGateSvc = MgSvcFactory<IParentalGateService>.Instance;

        if (_settings == null)
            _settings = AppSettings.Instance;

        Screen.sleepTimeout = _settings.UI.sleepTimeout;

        if (_settings.PNS.enabled)
        {
            GlobalSingletonBehaviourStd<AppPushController>.Run();
        }

        GlobalSingletonBehaviourStd<AppDomainController>.Run();

        if (_settings.appInfo.ActiveAppType != MageAppType.Full)
        {
            if (_settings.IAP.enabled)
                GlobalSingletonBehaviourStd<IAPProxyService>.Run();
            else
                GlobalSingletonBehaviourStd<GFVController>.Run();
        }

        GlobalSingletonBehaviourStd<CPStateController>.Run();
    }

    private void Init()
    {
        // lock the drawing at 60 frames per second.
        Application.targetFrameRate = 60;

        loadingSceneIndex = _settings.Scene.MainIndex;

        InitHOTween();
    }

    private void InitHOTween()
    {
    }

    #region public part

    [NonSerialized]
    public bool lockWidgets;

    [NonSerialized]
    public int loadingSceneIndex = -1;

    private MageAppUIViewMode _uiViewMode = MageAppUIViewMode.None;

    /// <summary>Сброс состояний. Использовать при возвращении на начальную сцену.</summary>
    public void ResetState()
    {
        loadingSceneIndex = _settings.Scene.MainIndex;
        lockWidgets = false;

        _uiViewMode = MageAppUIViewMode.None;

        ResetAspect();
    }

    [NonSerialized]
    private MageAppAspectRatio _aspect = MageAppAspectRatio.AspectOthers;
    [NonSerialized]
    private int _aspectIndex = -1;

    /// <summary>Reset for profiles</summary>
    public void ResetAspect()
    {
        _aspect = MageAppAspectRatio.AspectOthers;
        _aspectIndex = -1;

        MgCommonUtils.ResetAspect();
    }

    /// <summary> Get aspect ration for this screen </summary>
    public MageAppAspectRatio Aspect
    {
        get
        {
            if (_aspect == MageAppAspectRatio.AspectOthers)
            {
                _aspect = MgCommonUtils.GetAspectRatio(null);
            }
            return _aspect;
        }
    }

    /// <summary> Get aspect index </summary>
    public int AspectIndex
    {
        get
        {
            if (_aspectIndex < 0)
            {
                _aspectIndex = MgCommonUtils.GetAspectRatioToIndex(null);
            }
            return _aspectIndex;
        }
    }

    private GameObject _UIContainer;

    [NonSerialized]
    public bool forceCreateUIContainer = true;

    [NonSerialized]
    public Vector3 UIContainerLocalPos = new Vector3(0f, 0.0f, 10f);

    public GameObject UIContainer
    {
        get
        {
            if (_UIContainer == null)
            {
                _UIContainer = Camera.main.gameObject.FindChild(AppConfig.nameUIContainer);
                if (_UIContainer == null && forceCreateUIContainer)
                {
                    _UIContainer = new GameObject(AppConfig.nameUIContainer);

                    _UIContainer.transform.parent = Camera.main.transform;
                    _UIContainer.transform.localPosition = UIContainerLocalPos;
                    _UIContainer.transform.localScale = Vector3.one;

                    _UIContainer.AddComponent<AdaptUIContainer>();
                }
            }
            return _UIContainer;
        }
    }

    /// <summary>Текущее состояние UIView.</summary>
    public MageAppUIViewMode UIViewMode
    {
        get { return _uiViewMode; }
        set
        {
            if (_uiViewMode != value)
            {
                _uiViewMode = value;
                if (Messenger.eventTable.ContainsKey(EventTypes.UIViewMode))
                {
                    Messenger.Broadcast(EventTypes.UIViewMode, _uiViewMode);
                }
            }
        }
    }

    /// <summary> Отображение любого состояния UIView (включая DummyView) только не None</summary>
    public bool IsShowUIView
    {
        get
        {
            return ((_uiViewMode & MageAppUIViewMode.DummyView) == MageAppUIViewMode.DummyView) ?
                !(_uiViewMode == MageAppUIViewMode.DummyView) :
                !(_uiViewMode == MageAppUIViewMode.None);
        }
    }

    /// <summary> Отображение состояния ParentalGateView </summary>
    public bool IsShowParentalGate
    {
        get { return (_uiViewMode & MageAppUIViewMode.ParentalGateView) == MageAppUIViewMode.ParentalGateView; }
    }

    /// <summary> Отображение состояния CrossPromotionView </summary>
    public bool IsShowCrossPromotion
    {
        get { return (_uiViewMode & MageAppUIViewMode.CrossPromotionView) == MageAppUIViewMode.CrossPromotionView; }
    }

    /// <summary> Отображение состояния, рекомендованного для перехода в полную(!!) версию.</summary>
    public bool IsShowBuyFullVersion
    {
        get { return (_uiViewMode & AppSettings.Instance.IAP.GetFullVersionViewMode) == AppSettings.Instance.IAP.GetFullVersionViewMode; }
    }

    /// <summary> Отображение состояния InAppView </summary>
    public bool IsShowInAppUIView
    {
        get
        {
            return (_uiViewMode & MageAppUIViewMode.InAppView) == MageAppUIViewMode.InAppView ||
                (_uiViewMode & MageAppUIViewMode.InAppActionView) == MageAppUIViewMode.InAppActionView ||
                    (_uiViewMode & MageAppUIViewMode.InfoWithInAppView) == MageAppUIViewMode.InfoWithInAppView;
        }
    }

    /// <summary> Отображение состояния DummyView </summary>
    public bool IsShowDummyView
    {
        get { return (_uiViewMode & MageAppUIViewMode.DummyView) == MageAppUIViewMode.DummyView; }
    }

    /// <summary> Отображение состояния FadingView </summary>
    public bool IsShowFadingView
    {
        get { return (_uiViewMode & MageAppUIViewMode.FadingView) == MageAppUIViewMode.FadingView; }
    }

    /// <summary> Применить состояние PlayMakerUIView </summary>
    /// <returns> false - если уже установлено состояние IsShowUIView (попытка дезактивировать - допустима) </returns>
    public bool ApplyPlayMakerUIView()
    {
        if (IsShowUIView)
            return false;
        _uiViewMode |= MageAppUIViewMode.PlayMakerView;
        return true;
    }

    /// <summary> Сбросить состояние PlayMakerUIView </summary>
    public void ResetPlayMakerUIView()
    {
        _uiViewMode &= ~MageAppUIViewMode.PlayMakerView;
    }

    /// <summary>Язык по умолчанию</summary>
    public MageAppUILang DefaultLang
    {
        get
        {
            if (_settings.UI.IsMultiLang)
            {
                MageAppUILang newLang = MageAppUILang.none;
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        newLang = MageAppUILang.en;
                        break;
                    case SystemLanguage.Russian:
                        newLang = MageAppUILang.ru;
                        break;
                    case SystemLanguage.Japanese:
                        newLang = MageAppUILang.jp;
                        break;
                    case SystemLanguage.French:
                        newLang = MageAppUILang.fr;
                        break;
                    case SystemLanguage.Spanish:
                        newLang = MageAppUILang.sp;
                        break;
                    case SystemLanguage.Italian:
                        newLang = MageAppUILang.it;
                        break;
                    case SystemLanguage.Portuguese:
                        newLang = MageAppUILang.pt;
                        break;
                    case SystemLanguage.German:
                        newLang = MageAppUILang.de;
                        break;
                    case SystemLanguage.Chinese:
                        newLang = MageAppUILang.cn;
                        break;
                    case SystemLanguage.Korean:
                        newLang = MageAppUILang.kr;
                        break;
                    case SystemLanguage.Turkish:
                        newLang = MageAppUILang.tr;
                        break;
                    default:
                        newLang = _settings.UI.DefaultLang;
                        if (newLang == MageAppUILang.none)
                            newLang = MageAppUILang.en;
                        break;
                }

                Dictionary<MageAppUILang, bool> search = _settings.UI.SupportedLang;

                // если язык не найден, то устанавливаем язык по умолчанию
                if (search.ContainsKey(newLang) && search[newLang])
                    return newLang;

                newLang = _settings.UI.DefaultLang;
                if (newLang == MageAppUILang.none)
                    newLang = MageAppUILang.en;

                return newLang;
            }

            MageAppUILang defLang = _settings.UI.DefaultLang;
            return defLang == MageAppUILang.none ? MageAppUILang.ru : defLang;
        }
    }

    [NonSerialized]
    private MageAppUILang _currentLang;

    /// <summary>Возвращает текущий заданный язык приложения, который используется в UI слоях.</summary>
    public MageAppUILang CurrentLang
    {
        get
        {
            if (_currentLang == MageAppUILang.none)
            {
                MageAppUILang langDef = DefaultLang;
                if (_settings.UI.IsMultiLang)
                {
                    _currentLang = (MageAppUILang)Enum.Parse(_currentLang.GetType(), PlayerPrefs.GetString(EventTypes.langUI, Enum.GetName(langDef.GetType(), langDef)));
                }
                else
                    return langDef;
            }
            return _currentLang;
        }
        set
        {
            if (value == MageAppUILang.none)
            {
                Debug.LogError("CurrentLang: attempt set ".AddTime() + value);
                return;
            }

            MageAppUILang oldLang = _currentLang;
            _currentLang = value;
            if (Messenger.eventTable.ContainsKey(EventTypes.langUI))
            {
                Messenger.Broadcast(EventTypes.langUI, _currentLang);
            }
            if (_currentLang != oldLang)
            {
                PlayerPrefs.SetString(EventTypes.langUI, Enum.GetName(_currentLang.GetType(), _currentLang));
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>Возвращает текущий заданный язык приложения в строковом написании, который используется в UI слоях.</summary>
    public string CurrentLangStr
    {
        get { return Enum.GetName(_currentLang.GetType(), CurrentLang); }
        set { CurrentLang = (MageAppUILang)Enum.Parse(typeof(MageAppUILang), value); }
    }

    #endregion
}
