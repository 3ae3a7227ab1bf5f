using UnityEngine;
using System;
using System.Collections.Generic;
using FullInspector;

[DisallowMultipleComponent]
public class InfoButton : ButtonWidget 
{
    [InspectorHeader("Настройки InfoView")]
    [InspectorMargin(18)]
    [InspectorCategory("Action")]
    public InfoButtonSettings infoSettings;

    private static System.Action<MonoBehaviour> gl;
    #region Types
    [Serializable]
    public class InfoButtonSettings : BaseObject
    {
        [InspectorOrder(5.5)]
        [InspectorHidePrimary]
        [SerializeField]
        private Dictionary<MageAppUILang, string> _uriPrefabs;

        /// <summary>
        /// Если true, то после объявления перехода обрабатывается и выводится UIView с информацией
        /// если false, то UIView не создается, а рассылается событие cpCreateUIView: Messenger.Broadcast<GameObject>(cpCreateUIView, parentUIView);
        /// для отображения UIView необходимо подписаться на него
        /// parentUIView - родительский елемент иерархии отображения UIView
        /// не забывать удалять обработчик в OnDestroy
        /// </summary>
        [InspectorOrder(1)]
        public bool customInfoUIView = true;

        /// <summary>
        /// Устанавливает не для Touch, а при отображении UIVIew
        /// для вызова метода CloseUIView
        /// </summary>
        [InspectorOrder(2)]
        [InspectorComment(CommentType.Info, "Необходимо сбрасывать значение флага infoUIViewMode при закрытии infoUIView, например скриптом CloseUIView")]
        [InspectorShowIf("customInfoUIView")]
        public MageAppUIViewMode infoUIViewMode = MageAppUIViewMode.InfoView;

        /// <summary>
        /// Родительский элемент для вставки дочернего UIView
        /// </summary>
        [InspectorOrder(4)]
        public GameObject parentUIView;

        [InspectorShowIf("customInfoUIView")]
        [ShowInInspector]
        [InspectorOrder(3)]
        //Соответствие языка расширения UI и Resources
        //Ресурсы UIViewFaq по ключам {MageAppUILang.ru, "UI/InfoUIViewControl"}, {MageAppUILang.en, "UI/InfoUIViewControl"}
        public Dictionary<MageAppUILang, string> UriPrefabs
        {
            get
            {
                if (_uriPrefabs == null || _uriPrefabs.Count < 1)
                {
                    _uriPrefabs = new Dictionary<MageAppUILang, string>() {
                        {MageAppUILang.en, "UI/InfoUIViewControl"},
                        {MageAppUILang.ru, "UI/InfoUIViewControl"}
                    };
                }
                return _uriPrefabs;
            }
            set
            {
                _uriPrefabs = value;
            }
        }

        [InspectorOrder(5.1)]
        public float fadingOutTime = 0.5f;

        [InspectorOrder(5.2)]
        public float fadingInTime = 0.5f;
    }
    #endregion

    #region Private

    //Возвращает успешность создания объекта по префабу
    bool CreateUIView(GameObject parentUIView)
    {
        //Default - словарь подразумевает наличие данного ключа
        var uri = infoSettings.UriPrefabs.SafeGetByDefKey(AppState.Instance.CurrentLang, AppSettings.Instance.UI.DefaultLang);

        //Общий случай, для языка, но не для планшета
        if (Screen.width < Screen.height)
        {
            uri += AppConfig.sufixToPortrait;
        }

        var viewPrefab = Resources.Load(uri) as GameObject;
        if (viewPrefab == null)
        {
            return false;
        }

        //Базовая функциональная установка UIView
        var uiView = Instantiate(viewPrefab);
        AppState.Instance.UIViewMode |= infoSettings.infoUIViewMode;

        uiView.name = viewPrefab.name;
        if (parentUIView)
        {
            uiView.transform.parent = parentUIView.transform;
            uiView.transform.localPosition = viewPrefab.transform.localPosition;
            uiView.transform.localScale = viewPrefab.transform.localScale;
        }

        return true;
    }

#endregion

    protected void OnAction()
    {
        //Затемнение искуб. фона
        MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.OutContinued, infoSettings.fadingOutTime);

        //Показ инфо страницы с паузой
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(infoSettings.fadingOutTime + 0.25f,
           () =>
           {
               //Создание UIView
               if (infoSettings.customInfoUIView)
               {
                   CreateUIView(infoSettings.parentUIView);
               }
               else if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))
               {
                   Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, infoSettings.parentUIView);
               }

               MgScreenFaderController.Run(Mage.Effects.MageAppFadingMode.In, infoSettings.fadingInTime);
           }));
    }

    #region Override

    protected override void DoStart()
    {
        if (infoSettings.parentUIView == null)
        {
            var uiContainer = AppState.Instance.UIContainer;
            if (uiContainer)
            {
                infoSettings.parentUIView = uiContainer;
            }
        }
    }

    protected override bool DoBreakTouch()
    {
        return !widgetSettings.canExecute || AppState.Instance.IsShowUIView || AppState.Instance.lockWidgets;
    }

    protected override void DoTouch()
    {
        if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
        {
            Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.Show, false);
        }

        if (widgetSettings.parentalGate)
        {
            AppState.Instance.parentalGateSvc.CreateUIView(
                (m) =>
                {
                    OnAction();
                },
                (m) => {
                    if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
                    {
                        Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.Show, true);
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
