/*
 * Positions this object's renderer against a screen edge, corner or centre of the work camera, or
 * beside another renderer, then adds a per-aspect local offset and can multiply local scale by a
 * per-aspect factor. Start waits waitFrameToResize, then calls ResizeWidget. A widget that names
 * another AnchorWidget as relativeWidget resizes that one first, so it reads the neighbour's final
 * position. The __isResize flag limits the whole adjustment to one run per instance.
 */
using FullInspector;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Виджет типа "якорь". Крепление заранее выбранного графического виджета к различным краям экрана монитора. 
/// А также соотнесение графического виджета относительно сдругими активными объектами.
/// </summary>
public class AnchorWidget : BaseBehavior
{
	/// <summary>
	/// Количество кадров для ожидания перед изменением размера устройства.
	/// </summary>
	[InspectorTooltip("кол-во кадров ожидания перед изменением размера. Hеобходим для синхронизации с корректным значением камеры!")]
	[InspectorOrder(1)] 
	public int waitFrameToResize = 1;
	
	/// <summary>
	/// Ориентация графического объекта.
	/// </summary>
	[InspectorOrder(2)]
	public AnchorType anchor = AnchorType.TopRight;
	
	/// <summary>
	/// Родительский графический объект для графического объекта
	/// <see cref="AnchorWidget"/> 
	/// </summary>
	[InspectorOrder(1.1)]
	public GameObject relativeWidget;

	/// <summary>
	/// смещение в зависимости от аспекта камеры!!!!
	/// </summary>
	[HideInInspector]
	[SerializeField] private Dictionary<MageAppAspectRatio, Vector3> _offset;   
	/// <summary>
	/// The getter creates the dictionary on first use and inserts AspectOthers with a zero offset,
	/// so the fallback lookup in _ResizeWidget always finds a key.
	/// </summary>
	[ShowInInspector, InspectorOrder(3)]
	public Dictionary<MageAppAspectRatio, Vector3> offset {  get  { if (_offset == null) {_offset = new Dictionary<MageAppAspectRatio, Vector3>();} if (!_offset.ContainsKey(MageAppAspectRatio.AspectOthers)) {_offset.Add( MageAppAspectRatio.AspectOthers, Vector3.zero);} return _offset;} set {_offset = value;}}
	public bool applyScaleCoef = false;
	
	[SerializeField][HideInInspector] private Dictionary<MageAppAspectRatio, Vector3> _scaleCoef; 
	/// <summary>
	/// Same lazy setup as offset, but the AspectOthers fallback is Vector3.one, so an unlisted
	/// aspect leaves the scale unchanged.
	/// </summary>
	[ShowInInspector, InspectorOrder(3), InspectorShowIf("applyScaleCoef")]
	public Dictionary<MageAppAspectRatio, Vector3> scaleCoef { get  { if (_scaleCoef == null) {_scaleCoef = new Dictionary<MageAppAspectRatio, Vector3>();} if (!_scaleCoef.ContainsKey(MageAppAspectRatio.AspectOthers)){_scaleCoef.Add (MageAppAspectRatio.AspectOthers, Vector3.one);} return _scaleCoef;} set {_scaleCoef = value;}}
	
	private Camera _workCamera; 
	
	/// <summary>
	/// Текущая камера, т.е получаем актуальный ID
	/// </summary>
	[InspectorOrder(4)]
	public Camera WorkCamera
	{
		// Returns Camera.main whenever the cached camera is null or destroyed, and caches that
		// result.
		get
		{
			if (_workCamera == null)
			{
				_workCamera = Camera.main;
			}
			return _workCamera;
		}
		private set
		{
			_workCamera = value;
		}
	}
	
	/// <summary>
	/// Готевность к работе
	/// </summary>
	private bool __isResize = false;

	///<summary>
	/// Тип ориентации графического элемента
	///</summary> 
	[System.Serializable]
	public enum AnchorType
	{
		/// <summary>
		/// None, and any anchor when the object has no Renderer, keeps the current world position;
		/// the aspect offset and scale factor are still applied.
		/// </summary>
		None,
		TopLeft,
		TopMidle,
		TopRight,
		BottomLeft,
		BottomMidle,
		BottomRight,
		Center,
		LeftMidle,
		RightMidle,
		RelativeLeft,
		RelativeRight,
		RelativeBottom,
		RelativeTop,
	}

	///<summary>
	/// Приватное изменение позиции графического элемента
	///</summary>
	private void _ResizeWidget()
	{
		Vector3 posMain;
		
		// Текущий режим аспекта
		MageAppAspectRatio aspectType = MgCommonUtils.GetAspectRatio(this.WorkCamera);
		
		//-------- смещение
		
		if (!offset.ContainsKey(aspectType))
		{
			// An aspect with no entry uses the AspectOthers offset, which the offset getter
			// guarantees exists.
			aspectType = MageAppAspectRatio.AspectOthers;
		}
		Vector3 aspectOffset = offset[aspectType];
		
		// Starting from the current position keeps z, and keeps x and y for the cases that do not
		// set them.
		Vector3 posAnchor = transform.position;
		Vector3 posRelative = Vector3.zero;
		
		AnchorWidget aw = null;
		Renderer rnd = this.GetComponent<Renderer>();
		Renderer rndRelative = null;

		//--------------- получение данных о родительском объекте
		// задействовать при необходимости соотнесения с другим якорем
		if (relativeWidget)
		{
			aw = relativeWidget.GetComponent<AnchorWidget>();
			if (aw)
			{
				// The neighbour is resized before its position is read, so this widget lines up
				// with the neighbour's final place rather than its scene position.
				aw.ResizeWidget();
			}
			rndRelative = relativeWidget.GetComponent<Renderer>();

			posRelative = relativeWidget.transform.position;
		}

		// задействовать при графическом присоединении
		if (rnd)
		{
			//------------------- проверка получение размерности
			switch (anchor)
			{
				case AnchorType.None:
					break;
				case AnchorType.BottomLeft:
					// The screen point has z 0 and only x and y are copied, so depth stays
					// unchanged. Shifting by half the bounds puts the renderer's edges on the
					// screen edges when its pivot is at the bounds centre: a corner at (-10,-5)
					// with bounds (4,2) gives (-8,-4).
					posMain = WorkCamera.ScreenToWorldPoint(Vector3.zero);
					posAnchor.x = posMain.x + 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y + 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.BottomMidle:
					posMain = WorkCamera.ScreenToWorldPoint(0.5f * Screen.width * Vector3.right);
					posAnchor.x = posMain.x;
					posAnchor.y = posMain.y + 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.BottomRight:
					posMain = WorkCamera.ScreenToWorldPoint(Screen.width * Vector3.right);
					posAnchor.x = posMain.x - 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y + 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.TopLeft:
					posMain = WorkCamera.ScreenToWorldPoint(Screen.height * Vector3.up);
					posAnchor.x = posMain.x + 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y - 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.TopMidle:
					posMain = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f*Screen.width, Screen.height, 0f));
					posAnchor.x = posMain.x;
					posAnchor.y = posMain.y - 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.TopRight:
					posMain = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
					posAnchor.x = posMain.x - 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y - 0.5f * rnd.bounds.size.y;
					break;
				case AnchorType.Center:
					posMain = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f*Screen.width, 0.5f*Screen.height, 0f));
					posAnchor.x = posMain.x;
					posAnchor.y = posMain.y;
                    break;
				case AnchorType.LeftMidle:
					posMain = WorkCamera.ScreenToWorldPoint(0.5f * Screen.height * Vector3.up);
					posAnchor.x = posMain.x + 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y;
					break;
				case AnchorType.RightMidle:
					posMain = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0.5f*Screen.height, 0f));
					posAnchor.x = posMain.x - 0.5f * rnd.bounds.size.x;
					posAnchor.y = posMain.y;
					break;
				//для графических виджетов имеющих родителей
				case AnchorType.RelativeLeft:
					// 	pos_0 = pos_neighbor + 0.5f*(w_nBound + w_tBound);
					if (relativeWidget && rndRelative)
					{
						// Places this renderer on the neighbour's +x side with their bounds
						// touching: a neighbour at x 0 with width 4 and an own width of 2 gives x
						// 3.
						posAnchor.x = posRelative.x + 0.5f * (rndRelative.bounds.size.x + rnd.bounds.size.x);
						posAnchor.y = posRelative.y;
					}
					break;
				case AnchorType.RelativeRight:
					if (relativeWidget && rndRelative)
					{
						// Mirror of the +x case, placing this renderer on the neighbour's -x side.
						posAnchor.x = posRelative.x - 0.5f * (rndRelative.bounds.size.x + rnd.bounds.size.x);
						posAnchor.y = posRelative.y;
					}
					break;
				case AnchorType.RelativeBottom:
					if (relativeWidget && rndRelative)
					{
						posAnchor.x = posRelative.x;
						posAnchor.y = posRelative.y - 0.5f * (rndRelative.bounds.size.y + rnd.bounds.size.y);
					}
					break;
				case AnchorType.RelativeTop:
					if (relativeWidget && rndRelative)
					{
						posAnchor.x = posRelative.x;
						posAnchor.y = posRelative.y + 0.5f*(rndRelative.bounds.size.y + rnd.bounds.size.y);
					}
					break;
				default:
					break;
			}
		}
		
		//---------------- присоединение смещения позиции.
		transform.position = posAnchor;
		
		//--------------- позиционирование по смещению в аспектах в помощь виртуальной камере
		transform.localPosition = transform.localPosition + aspectOffset;
		
		//---------------- корректировка scale для обьекта
		if (applyScaleCoef)
		{
			// The aspect is read again because the offset fallback may have replaced it with
			// AspectOthers, while scaleCoef can hold a key that offset lacks.
			aspectType = MgCommonUtils.GetAspectRatio(this.WorkCamera);
			if (!scaleCoef.ContainsKey(aspectType))
			{
				aspectType = MageAppAspectRatio.AspectOthers;
			}
			Vector3 scaleAdd = scaleCoef[aspectType];
			// This multiplies the current scale, so each run compounds; the __isResize guard keeps
			// it to one application.
			this.transform.localScale = Vector3.Scale(this.transform.localScale, scaleAdd);
		}
		
		//---------------------- готовность к работе.
		__isResize = true;
	}
	
	/// <summary>
	/// Разово вызываем!
	/// </summary>
	public void ResizeWidget()
	{
		// Called from Start and from any widget that uses this one as relativeWidget; whichever
		// call comes first does the work, and later calls return here.
		if (__isResize)
		{
			return;
		}
		
		//изменение позиции
		_ResizeWidget();
	}
	
	///<summary>
	/// Запуск
	///</summary>
	void Start()
	{
		//-------------------- Обновить позицию
		this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.waitFrameToResize, ()=>{ResizeWidget();}));
	}
}
