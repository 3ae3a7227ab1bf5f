using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// HolderCPController->CPUIViewPanel->CrossPromotionUIView->CPAppController
[DisallowMultipleComponent]
public class CPUIViewManager : FullInspector.BaseBehavior
{
    const int baseMinAppItem = 4;

    public System.Action<MonoBehaviour> parentalGateReject;

    // Для iOS AppStore - Parental Gate для передачи юзверя в AppStore
    [FullInspector.InspectorOrder(0.1f)]
    public bool parentalGate = false;
    [FullInspector.InspectorOrder(1f)]
    public Camera workCamera;
    // CPUIViewPanel -> CPUIView -> Scroll View -> AppItemController
    [FullInspector.InspectorOrder(2f)]
    public GameObject appItemController;
    // Расположен внутри AppItemController - первый иконки в списке апликух - они дублируются в AppItemController автоматически.
    [FullInspector.InspectorOrder(2.1f)]
    public GameObject appItemFirst;
    // ...->CPUIView->Scroll View->Hot App Icon: панель с иконкой хитового приложения
    [FullInspector.InspectorOrder(2.2f)]
    public GameObject appHotController;
    // Детект этих объектов для костылей с ограничением действия tk
    [FullInspector.InspectorOrder(3f)]
    public GameObject[] tkIgnoreBounds;
    // У выравнивание иконок приложения по гор относительно положения в родительской панели задается позиция первого элемента вверху - сдвиг на величину 
    [FullInspector.InspectorOrder(3.2f)]
    public float startYAppItem = 0;
    // Сколько элементов AppItems вмещается по вертикале в таиле: 1 или 2
    [FullInspector.InspectorOrder(3.3f)]
    public int countAppItemInPanelTile = 2;

    // костыль для бесшовного перекидывания области геймплея из верх в низ и наоборот. При изменении положения прокрутки объекта AppItemController
    [FullInspector.InspectorOrder(4f)]
    public float delayTimeToStartTouch = 1.2f;
    // [Experimental] Для исключения мигания иконок при старте приложения. 1 - одного следующего кадра достаточно
    [FullInspector.InspectorOrder(4.1f)]
    public int waitFrameByResize = 1;

    // Константы калькуляции прокрутки панели Apps и позиционирования иконок
    [FullInspector.InspectorOrder(5f)]
    public float scrollDeltaBound = 96f;
    // Определяет насколько плавной силой срабатывает прокрутка иконок
    [FullInspector.InspectorOrder(5.1f)]
    public float smoothSensivity = 60f;
    // Определяет скорость плавного смещения иконок по панели
    [FullInspector.InspectorOrder(5.2f)]
    public float smoothSpeed = 10f;

    // временная дистанция для обработки события: снижается на время закрытия
    float _colliderDistance = 10000f;

    // Высота AppItemController объекта в global
    float _appItemH = 244f;

    // Внутрений список AppItems.
    int _minAppItem = baseMinAppItem;
    List<GameObject> _cpAppItemList = new List<GameObject>(2 * 21);
    List<GameObject> _appItemList = new List<GameObject>(2 * 21);
    List<Collider> __tkIgnoreBoundsCollider = new List<Collider>();
    List<Collider> __appItemListCollider = new List<Collider>();
    // Константы калькуляции прокрутки панели Apps и позиционирования иконок
    float _minY0, _maxY0;
    float _minY, _maxY;
    // Настройки limit-плавной прокрутки иконок
    Vector3 _smoothDelta;
    bool _smoothIsMoving;

    Transform _itemControllerTfm;
    bool __isPanComplete = false;
    Vector2 __blackPinch = new Vector2(-0x2000, -0x2000);
    GameObject _supportBtn;
    Vector3 __touchLocation = Vector3.zero;

    // Для восстановления необходимых объектов после смены языка внутри игры
    bool __resetActiveUpdate;

    // Блокировка прокрутки/смещения иконок по TouchKit
    bool _lockTap = true;
    bool lockAppItemController
    {
        get
        {
            return _lockTap || GlobalSingletonBehaviourStd<CPStateController>.Instance.IsClosingUIView || ButtonWidget.countTouchInProcess > 0;
        }
    }

    bool TouchInLockArea(Vector2 touchLocation)
    {
        if (tkIgnoreBounds == null) { return false; }
        __touchLocation.x = touchLocation.x;
        __touchLocation.y = touchLocation.y;
        __touchLocation.z = 0f;
        RaycastHit hit;
        Ray ray = workCamera.ScreenPointToRay(__touchLocation);
        for (int i = 0; i < __tkIgnoreBoundsCollider.Count; i++)
        {
            if (__tkIgnoreBoundsCollider[i].Raycast(ray, out hit, _colliderDistance))
            {
                return true;
            }
        }
        return false;
    }

    // Вариант №1
    void DoClickAppLabel(Vector3 mousePos)
    {
        if (lockAppItemController) { return; }

        _supportBtn = GameObject.Find("AboutMelrovik(Clone)");
        if (_supportBtn != null) { return; }

        Ray ray = workCamera.ScreenPointToRay(mousePos);
        RaycastHit hit;

        for (int i = 0; i < __tkIgnoreBoundsCollider.Count; i++)
        {
            if (__tkIgnoreBoundsCollider[i].Raycast(ray, out hit, _colliderDistance))
            {
                return;
            }
        }

        foreach (Collider collider in __appItemListCollider)
        {
            if (collider.Raycast(ray, out hit, _colliderDistance))
            {
                var uriContainer = collider.gameObject.GetComponent<CPAppItemInfo>();
                if (uriContainer != null)
                {
                    MgAudioHelper.Click();
                    // Используется Parental Gate для передачи юзверя в AppStore
                    StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(() =>
                    {
                        if (parentalGate)
                        {
                            if ((GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode & MageAppUIViewMode.ParentalGateView) != MageAppUIViewMode.ParentalGateView)
                            {
                                GlobalSingletonBehaviourStd<AppState>.Instance.parentalGateSvc.CreateUIView((p) =>
                                {
                                    Application.OpenURL(uriContainer.uriInStore);
                                }, parentalGateReject);
                            }
                        }
                        else
                        {
                            Application.OpenURL(uriContainer.uriInStore);
                        }
                    }));
                    return;
                }
            }
        }
    }

    // Метод без использования корутинов действует криво и выдает поведения мерцания иконок приложений при запуске оболочки
    // не очень одобряемый подход но необходимый для размещения иконок!
    IEnumerator AsyncResizeUIWidgets()
    {
        Vector3 position = transform.position;
        float hide_plane = 2.0f * workCamera.farClipPlane;
        position.z += hide_plane;
        transform.position = position;

        int i = 0;
        while (i < waitFrameByResize)
        {
            yield return null;
            i++;
        }

        ResizeUIWidgets();
        position.z -= hide_plane;
        transform.position = position;
    }

    // Тестируемый метод!
    void ResizeUIWidgets()
    {
        int scrollSteps = _appItemList.Count - _minAppItem;
        if (countAppItemInPanelTile == 1)
        {
            scrollSteps += (_minAppItem - baseMinAppItem) + 2;
        }

        if (scrollSteps < 1) { scrollSteps = 1; }

        _minY = _itemControllerTfm.localPosition.y;
        _maxY = _minY + _appItemH * scrollSteps;

        _minY0 = _minY - scrollDeltaBound;
        _maxY0 = _maxY + scrollDeltaBound;

#if UNITY_IOS || UNITY_ANDROID
        RemoveRecognizers();
        Vector2 touchLocation = __blackPinch;

		_recognizer = new TKPanRecognizer(0.5f);
		_recognizer.boundaryFrame = new TKRect(0,0,Screen.width,Screen.height);
        _recognizer.gestureRecognizedEvent += (TKPanRecognizer r) => {
            touchLocation = r.touchLocation();

            if (lockAppItemController || TouchInLockArea(touchLocation))
            {
                return;
            }

            // прерываем плавную прокрутку при прикосновении юзверя
            _smoothIsMoving = false;

            Vector3 apos;
            apos = _itemControllerTfm.localPosition;
            _itemControllerTfm.localPosition = new Vector3(apos.x, Mathf.Clamp(apos.y + r.deltaTranslation.y, _minY0, _maxY0), apos.z);
        };
        _recognizer.gestureCompleteEvent += (TKPanRecognizer r) => {
            __isPanComplete = true;

            if (lockAppItemController || TouchInLockArea(touchLocation))
            {
                touchLocation = __blackPinch;
                return;
            }

            _smoothDelta = _itemControllerTfm.localPosition;
            _smoothDelta.y = r.deltaTranslation.y > 0 ? Mathf.Clamp(_smoothDelta.y + r.deltaTranslation.y + smoothSensivity, _minY, _maxY) : Mathf.Clamp(_smoothDelta.y + r.deltaTranslation.y - smoothSensivity, _minY, _maxY);
            _smoothIsMoving = true;

            touchLocation = __blackPinch;
        };

        _recognizerTap = new TKTapRecognizer(0.7f, 6);
        _recognizerTap.boundaryFrame = new TKRect(0,0,Screen.width,Screen.height);
        _recognizerTap.gestureRecognizedEvent += (r) => {
            if (__isPanComplete)
            {
                __isPanComplete = false;
                return;
            }

            if (r.state == TKGestureRecognizerState.Ended)
            {
                Vector2 pos = r.touchLocation();
                _smoothIsMoving = false;
                DoClickAppLabel(new Vector3(pos.x, pos.y, 0));
            }
        };

        TouchKit.addGestureRecognizer(_recognizer);
        TouchKit.addGestureRecognizer(_recognizerTap);
#endif
    }

    void RemoveRecognizers()
    {
#if UNITY_IOS || UNITY_ANDROID
        if (_recognizer != null)
        {
            TouchKit.removeGestureRecognizer(_recognizer);
            _recognizer = null;
        }
        if (_recognizerTap != null)
        {
            TouchKit.removeGestureRecognizer(_recognizerTap);
            _recognizerTap = null;
        }
#endif
    }

    // Abstract tk Gesture Recognizer controllers >>>
#if UNITY_IOS || UNITY_ANDROID
    TKPanRecognizer _recognizer;
    TKTapRecognizer _recognizerTap;
#endif
    // <<< Abstract tk Gesture Recognizer controllers

    protected override void Awake()
    {
        base.Awake();

        if (workCamera == null) { workCamera = Camera.main; }
        if (tkIgnoreBounds == null) { tkIgnoreBounds = new GameObject[0]; }
        if (tkIgnoreBounds.Length == 0) { tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound"); }
        else if (tkIgnoreBounds.Length >= 1 && tkIgnoreBounds[0] == null) { tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound"); }
        // Проинициализируем и запомним объекты касательно которых просчитываются события кликов любого вида для проигнорирования лишних действий происходящих со всеми объектами фактически
        for (int i = 0; i < tkIgnoreBounds.Length; i++)
        {
            if (tkIgnoreBounds[i] != null)
            {
                var boxCollider = tkIgnoreBounds[i].GetComponent<Collider>();
                if (boxCollider != null)
                {
                    __tkIgnoreBoundsCollider.Add(boxCollider);
                }
            }
        }
        if (appHotController == null) { appHotController = base.gameObject.FindChild("AppHotController"); }
        if (appHotController != null)
        {
            var hotAppInfo = appHotController.FindChild(CP31AppInfo.bannerName).GetComponent<CPAppHotInfo>();
            if (hotAppInfo != null)
            {
                if (hotAppInfo.UpdateAppInfo() < 0)
                {
                    // Проброс необходимости обновить приложения после смены языка
                    __resetActiveUpdate = true;
                }
            }
        }
        if (appItemController == null) { appItemController = this.gameObject.FindChild("AppItemController"); }
        _itemControllerTfm = appItemController.transform;
        if (appItemFirst == null) { appItemFirst = base.gameObject.FindChild(CP31AppInfo.appItemName); }

        _colliderDistance += workCamera.farClipPlane;
        var bgItem = appItemController.FindChild("bgItem");
        if (bgItem != null)
        {
            // Нашли подложку для установки кол-ва иконок
            var bgItemParent = bgItem.transform.parent;
            var bgItemSize = bgItem.GetComponent<Renderer>().bounds.size;
            _appItemH = bgItemSize.y / countAppItemInPanelTile;

            var pos = bgItem.transform.localPosition;
            pos.y += bgItemSize.y;
            var bgItemNew = Instantiate(bgItem, Vector3.zero, Quaternion.identity) as GameObject;
            bgItemNew.name = bgItem.name + 0.ToString();
            bgItemNew.transform.parent = bgItemParent.transform;
            bgItemNew.transform.localPosition = pos;

            // Сместимся прокруткой вверх для начального размещения иконок
            pos.y -= 2 * bgItemSize.y;

            _minAppItem = (int)(0.5f + MgCommonUtils.baseOrtographicSizeToUI / bgItemSize.y);
            int bgItemCount = GlobalSingletonBehaviourStd<CPStateController>.Instance.appDataHolder.Apps.Count / countAppItemInPanelTile + (int)(Mathf.Abs(startYAppItem) / bgItemSize.y) + 2;
            if (bgItemCount <= _minAppItem)
            {
                bgItemCount = _minAppItem + (int)(Mathf.Abs(startYAppItem) / bgItemSize.y) + 2;
            }

            for (int i = 0; i < bgItemCount; i++)
            {
                bgItemNew = Instantiate(bgItem, Vector3.zero, Quaternion.identity) as GameObject;
                bgItemNew.name = bgItem.name + (i + 2).ToString();
                bgItemNew.transform.parent = bgItemParent.transform;
                bgItemNew.transform.localPosition = pos;

                pos.y -= bgItemSize.y;
            }

            // Переименовал bgItem чтобы не переопределил переменную после срабатывания FindChild
            bgItem.name = bgItem.name + 1.ToString();
        }
        else if (Debug.isDebugBuild)
        {
            Debug.LogError("CPUIViewManager: not detected appItem texture!");
        }

        // Моментом назначения - копирование количества полей appItem - одного в нужное количество
        int appCount = GlobalSingletonBehaviourStd<CPStateController>.Instance.appDataHolder.Apps.Count;
        Vector3 appItemPos = appItemFirst.transform.position;
        appItemPos.y += startYAppItem;
        for (int i = 0; i < appCount; i++)
        {
            var itemNew = Instantiate(appItemFirst, Vector3.zero, Quaternion.identity) as GameObject;
            itemNew.name = appItemFirst.name + i.ToString();

            // Вторичный проброс объектов из целевого списка которые активируются при закрытии UIView вместе с компонентами их скриптов и других родительских объектов.
            _cpAppItemList.Add(itemNew);

            // Альтернативная версия клика по каждой иконке App2Promote
            var appItem = itemNew.FindChild("AppItem");
            if (appItem)
            {
                var itemInfo = appItem.GetComponent<CPAppItemInfo>();
                if (itemInfo && itemInfo.UpdateItemInfo(i) < 0)
                {
                    // Проброс необходимости обновить приложения после смены языка
                    __resetActiveUpdate = true;
                }
            }

            itemNew.transform.parent = appItemController.transform;
            itemNew.transform.position = appItemPos;

            appItemPos.y -= _appItemH;
        }

        foreach (var item in _cpAppItemList)
        {
            var childField = item.FindChild("AppItem");
            if (childField != null)
            {
                _appItemList.Add(childField);

                var collider = childField.GetComponent<Collider>();
                if (collider != null)
                {
                    __appItemListCollider.Add(collider);
                }
            }
        }

        Destroy(appItemFirst);

        if (_cpAppItemList.Count > 0)
        {
            appItemFirst = _cpAppItemList[0];
        }
    }

    void Start()
    {
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(delayTimeToStartTouch, () => { _lockTap = false;}));

        StartCoroutine(AsyncResizeUIWidgets());
    }

    void Update()
    {
        if (_smoothIsMoving)
        {
            _itemControllerTfm.localPosition = Vector3.Lerp(_itemControllerTfm.localPosition, _smoothDelta, smoothSpeed * Time.smoothDeltaTime);
            if (Mathf.Approximately(_itemControllerTfm.localPosition.y, _smoothDelta.y))
            {
                _smoothIsMoving = false;
                __isPanComplete = false;
            }
        }
    }

    void OnDestroy()
    {
        RemoveRecognizers();

        // Проброс необходимости обновить приложения после смены языка
        if (__resetActiveUpdate)
        {
            GlobalSingletonBehaviourStd<CPStateController>.Instance.ResetUpdates();
        }
    }
}
