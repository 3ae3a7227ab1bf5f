using FullInspector;
using System;
using UnityEngine;

public class ButtonWidget : BaseBehavior
{
	protected const bool usingPlayMaker = true;
    protected const bool isNoAndroid = false;

    [InspectorHeader("Настройки поведения Widget")]
    [InspectorOrder(10.0)]
	[InspectorMargin(18)]
    [InspectorCategory("Widget")]
    public ButtonWidget.ButtonWidgetSettings widgetSettings;

	protected bool _isWidgetTouch;
	protected int _countFrame;
    private bool _isReaction;
    private float _startTime;

	protected bool _isWidgetTouchComplete = true;

	private Vector3 _initialScale = Vector3.one;
	private Vector3 _selectedScale = Vector3.one;
	private Vector3 _deltaScale = Vector3.zero;
    private bool _isPressed;

    protected static int __countTouchInProcess = 0;

    public static void ResetTouchInProcess()
    {
        __countTouchInProcess = 0;
    }

    public static int countTouchInProcess
    {
        get
        {
            return __countTouchInProcess;
        }
    }

    //Во время отработки touch можно проверить этот флаг и при необходимости действовать в обход
    public bool isWidgetTouch
    {
        get { return _isWidgetTouch; }
    }

    //Завершена ли отработка touch виджета
    public bool isWidgetTouchComplete
    {
        get { return _isWidgetTouchComplete; }
    }

    /// <summary>
    /// Повторяет действия DoStart, только как внешний метод
    /// - восстанавливает исходный размер виджета - _initialScale
    /// - внешний код может сбросить масштабирование виджета
    /// </summary>
    public void RefreshWidgetScale()
    {
        _initialScale = widgetSettings.widget.transform.localScale;
        _selectedScale = _initialScale;
        _deltaScale = Vector3.zero;
    }

    /// <summary>
    /// Принудительно переопредельмяет размер элемента UI - widgetLocalScale
    /// и вызывает метод RefreshWidgetScale => DoStart
    /// </summary>
    /// <param name="widgetLocalScale">Размер элемента UI, который будет переопределен</param>
    public void UpdateWidgetScale(Vector3 widgetLocalScale)
    {
        widgetSettings.widget.transform.localScale = widgetLocalScale;
        RefreshWidgetScale();
    }

    #region Protected

    protected virtual void DoAwake()
    {
    }

    protected virtual void DoStart()
    {
    }

    protected virtual bool DoBreakTouch()
    {
        return !widgetSettings.canExecute;
    }
    
    protected virtual void DoTouch()
    {
    }

	#endregion

    #region IsTouch

    protected virtual void DoDestroy()
    {
    }

    #endregion

    protected void Touch()
    {
        //Ограничиваем возможность множественного нажатия на разные кнопки - одновременно может быть 1 нажатая обработка
        if (widgetSettings.ignoreMultiTouch && __countTouchInProcess > 0)
        {
            return;
        }
        
        //Кнопка была затронута но отработка еще не завершилась
        if (_isWidgetTouch && !_isWidgetTouchComplete)
        {
            return;
        }

        //Не было до сигнала !isWidgetTouchComplete - это условие перекрывает и 1-е
        if (DoBreakTouch())
        {
            return;
        }

        if (widgetSettings.isAudioEffect)
        {
            MgAudioHelper.Click();
        }

        _isWidgetTouch = true;
        _isWidgetTouchComplete = false;
        __countTouchInProcess++;

        if (widgetSettings.isTouchEffect)
        {
            //Нужно, т.к. RefreshWidgetScale нужно вызывать когда элемент зум вернулся в 1.0
            //Если это сделать на раннем этапе то размер будет слегка больше
            //Например дважды перебрасывая одну страницу меняется размер ... Это происходит
            //Когда перелистывание быстро завершаются. Внешний код успевает сбросить зум
            //перед тем как заработает _initialScale = widgetSettings.widget.transform.localScale;
            _initialScale = widgetSettings.widget.transform.localScale;

            _startTime = Time.time;
            _isReaction = true;
            
            if (widgetSettings.asyncTouch)
            {
                if (widgetSettings.asyncFrameRunTouch <= 0)
                {
                    DoTouch();
                }
                else
                {
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(widgetSettings.asyncFrameRunTouch, () => DoTouch()));
                }
            }
        }
        else
        {
            DoTouch();

            _isWidgetTouchComplete = true;
            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
        }
    }

	protected void ReactionEffect()
	{
        Vector3 extraScale = Vector3.Scale(_initialScale, widgetSettings.touchEffect.extraScale);
        float t = (Time.time - _startTime)/widgetSettings.touchEffect.duration;

        _isReaction = widgetSettings.touchEffect.WobbleReaction(t, ref extraScale);

        if (_isReaction)
		{
            if (widgetSettings.widget)
            {
                widgetSettings.widget.transform.localScale = extraScale;
            }
		}
		else
		{
			_deltaScale = widgetSettings.widget.transform.localScale - _initialScale;
			if (widgetSettings.afterTouchSkipFrames > 0)
			{
				_deltaScale = ((1f / widgetSettings.afterTouchSkipFrames) * _deltaScale);
			}
			if (!widgetSettings.asyncTouch)
			{
                DoTouch();
			}
            _isWidgetTouchComplete = true;
            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_countFrame = 0;
		_isWidgetTouch = false;
		_isWidgetTouchComplete = true;

		if (widgetSettings.widget == null)
			widgetSettings.widget = gameObject;

		widgetSettings.widgetCollider = gameObject.GetComponent<Collider>();

		_initialScale = widgetSettings.widget.transform.localScale;
		_selectedScale = _initialScale;

        DoAwake();
	}

	private void Start()
	{
		_initialScale = widgetSettings.widget.transform.localScale;
		_selectedScale = _initialScale;
        
        DoStart();
	}

	private void OnMouseDownMT()
	{
		if (!widgetSettings.canExecute)
			return;

		if (widgetSettings.useMouseDown)
		{
			Touch();
		}
		else
		{
			_selectedScale = Vector3.Scale(_initialScale, widgetSettings.touchEffect.selectedScale);
			if (widgetSettings.widget)
			{
                widgetSettings.widget.transform.localScale = _selectedScale;
			}
		}
        _isPressed = true;
    }

	private void OnMouseExitMT()
	{
        if (!widgetSettings.useMouseDown && !_isReaction && widgetSettings.widget)
        {
            widgetSettings.widget.transform.localScale = _initialScale;
        }
        _isPressed = false;
	}

	private void OnMouseUpAsButtonMT()
	{
        //useMouseDown = false Нажата отпущена когда объект в состоянии OnMouseExit
        //не ставим в условие !isReaction т.к. _isPressed иногда не успевает быть содан
        if (!widgetSettings.useMouseDown && _isPressed)
        {
            if (widgetSettings.widget)
            {
                widgetSettings.widget.transform.localScale = _initialScale;
            }
			Touch();
		}
	}

	private void LateUpdate()
	{
		if (_isWidgetTouch && _isWidgetTouchComplete)
		{
			if (_countFrame >= widgetSettings.afterTouchSkipFrames)
			{
				_countFrame = 0;
				_isWidgetTouch = false;
                if (widgetSettings.widget)
                {
                    widgetSettings.widget.transform.localScale = _initialScale;
                }
            }
			else
			{
				widgetSettings.widget.transform.localScale -= _deltaScale;
				++_countFrame;
			}
		}

		if (_isReaction)
		{
            ReactionEffect();
		}
	}

    void OnDestroy()
    {
        if (_isWidgetTouchComplete == false)
        {
            __countTouchInProcess--;
            if (__countTouchInProcess < 0)
            {
                __countTouchInProcess = 0;
            }
        }
        DoDestroy();
    }

#region Types
	
    [Serializable]
	public class ButtonWidgetSettings : BaseObject
	{
		[InspectorOrder(1)]
		public GameObject widget;

		[NonSerialized]
        [HideInInspector]
		public Collider widgetCollider;

        [InspectorHidePrimary]
        [SerializeField]
        protected bool _canExecute = true;
        
        /// <summary>
        ///  Если false, unity не ловит Touch виджета
        /// </summary>
        [ShowInInspector]
        [InspectorOrder(1.4)]
		public bool canExecute {
			get { return _canExecute; }
			set {
				_canExecute = value;
				if (widgetCollider != null) 
				{
					widgetCollider.enabled = value;
				}
            }
        }

        /// <summary>
        /// если true, то мышь в состоянии Down - иначе mouse Up
        /// </summary>
        [InspectorOrder(1.3)]
        public bool useMouseDown;

		//Если false, то произойдет немедленное всполывание контроллера и внешний код может к примеру изменить
		//иерархию отображения сцены, что нежелательно
		[InspectorOrder(1.1)]
		public bool parentalGate = true;

        [InspectorOrder(1.2)]
        public bool isAudioEffect = true;
        
        //wobble effect при нажатии
		[InspectorOrder(1.5)]
        [InspectorComment("Wobble effect при нажатии")]
        [InspectorMargin(8)]
		public bool isTouchEffect = true;

        [InspectorOrder(1.6)]
        [InspectorShowIf("isTouchEffect")]
        public TouchEffectParameters touchEffect;

        [InspectorMargin(12)]
        [InspectorComment(CommentType.None, "Дополнительные параметры синхронизации touch")]
        [InspectorOrder(2)]
        public bool showAdvncedMode;

        //Длительность в кадрах после которых возвращаетя исходиный Scale
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.1)]
		public int afterTouchSkipFrames;

        //Во время отработки touch можно игнорировать нажатие на другие кнопки
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.2)]
        public bool ignoreMultiTouch = true;

        //Если true, DoTouch вызывается сразу при нажатии, не дожидаясь окончания эффекта
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.3)]
        public bool asyncTouch;

        //На 2 кадра откладываем выполнение метода DoTouch - т.к. анимации по TouchEffect и другие эффекты могут быть прерваны
        [InspectorShowIf("showAdvncedMode")]
        [InspectorOrder(2.35)]
        public int asyncFrameRunTouch = 2;
    }

	#endregion
}
