/*
 * Scrolls its own GameObject horizontally in steps of one item (item width plus an
 * aspect-dependent gap), in response to TouchKit gestures and to MoveItems calls. Start gathers
 * colliders from the settings and fixes the step size and the easing delegate. It then registers
 * tap, swipe, pan and optional long-press recognizers, whose handlers share a few captured locals.
 * A drag moves the transform directly; when the drag ends, a recent swipe's speed or the drag
 * distance picks how many items to advance, and a coroutine eases to the snapped x. Taps on side
 * colliders and long presses step or glide through items, while taps on centre colliders only
 * broadcast events. The flags _tapLock, _itemMoving, _moveItems, _smoothMoving and _longTapMoving
 * gate the handlers and are cleared by the move coroutines as they finish, by OnDisable, and for
 * _longTapMoving by the long-press completion handler.
 */
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Writes transform.localPosition.x of the GameObject it sits on, so the attribute keeps a second
/// copy from fighting over the same position.
/// </summary>
[DisallowMultipleComponent]
public class HScrollProxyWidget : MonoBehaviour {
	#region Данные
	/// <summary>
	/// Explicit numbers are what Unity stores for a serialized enum, so renumbering a member
	/// changes saved selections; Start maps each member to an easing method and sends any other
	/// value to MovingPowInOut.
	/// </summary>
	[System.Serializable]
	public enum TypeMoving {
		Power = 0, PowerInOut = 1, Sin = 2,
		CircIn = 7, CircOut = 8, CircInOut = 9,
		SineIn = 10, SineOut = 11, SineInOut = 12,
		BackIn = 13, BackOut = 14, BackInOut = 15
	}

	/// <summary>
	/// Easing law and timing for animated moves; minTime, maxTime and stepTime set the duration of
	/// a snap after a drag, and minTime plus stepTime also sets the final glide after a long press.
	/// </summary>
	[System.Serializable]
	public class MovingData : BaseObject {
		public TypeMoving type = TypeMoving.CircOut;
		/// <summary>
		/// A snap over n items lasts minTime + stepTime*|n| clamped to [minTime, maxTime]; with the
		/// defaults, 1 item takes 0.5 s and 5 items take 0.9 s, clamped to 0.8 s.
		/// </summary>
		public float minTime = 0.4f;
		public float maxTime = 0.8f;
		public float stepTime = 0.1f;

		/// <summary>
		/// Exponent for the Power laws; with 0.5, progress t = 0.25 gives 0.5 of the distance, so
		/// the move starts fast.
		/// </summary>
		[InspectorTooltip("Степень для законов движения: 'Power'")]
		[InspectorShowIf("isPower")]
		public float power = 0.5f;						//0 in  => 0 end || 1 in => 1 end

		/// <summary>
		/// Scales sin(t*PI); the curve is 0 at both t = 0 and t = 1, peaking at t = 0.5.
		/// </summary>
		[InspectorTooltip("Амплитуда для законов движения: 'Sin'")]
		[InspectorShowIf("isSin")]
		public float amplitude = 1;

		/// <summary>
		/// With 1.5 the BackIn curve at t = 0.5 gives 0.25*(2.5*0.5 - 1.5) = -0.0625, a small pull
		/// the wrong way before the move.
		/// </summary>
		[InspectorTooltip("Коэффициент для закона движения 'Back'")]
		[InspectorShowIf("isBack")]
		public float backCoef = 1.5f;

		/// <summary>
		/// These private properties are looked up by name from the InspectorShowIf strings above,
		/// so renaming them breaks the inspector conditions.
		/// </summary>
		bool isPower { get { return type == TypeMoving.Power || type==TypeMoving.PowerInOut; } }
		bool isSin { get { return type == TypeMoving.Sin; } }
		bool isBack { get { return type==TypeMoving.BackIn || type==TypeMoving.BackOut || type==TypeMoving.BackInOut; } }
	}


	/// <summary>
	/// Each array lists objects whose Collider components Start copies into hit-test lists; objects
	/// without a Collider are dropped from those lists.
	/// </summary>
	[System.Serializable]
	public class TapData : BaseObject {
		/// <summary>
		/// Тап слева, перемещает элементы вправо на countItem
		/// </summary>
		public GameObject[] tapLeft;
		/// <summary>
		/// Tap по центру перемещает активный элемент
		/// </summary>
		public GameObject[] tapCenter;
		/// <summary>
		/// Tap справа, перемещает элементы влево на countItem
		/// </summary>
		public GameObject[] tapRight;
	}

	/// <summary>
	/// Inspector-facing configuration; it is read in Start and in the gesture handlers, and none of
	/// its values are re-read into cached fields after Start.
	/// </summary>
	[System.Serializable]
	public class HScrollSettings : BaseObject {
		/// <summary>
		/// Constant true, so every playMaker field whose InspectorShowIf names usingPlayMaker is
		/// always shown.
		/// </summary>
		private const bool usingPlayMaker = true;

		/// <summary>
		/// Gates both the Messenger "mg_uiSPMoveFinished" broadcast and the PlayMaker finished
		/// event at the end of each move coroutine.
		/// </summary>
		[InspectorTooltip("Отпралять сообщение, когда движение завершено")]
        [InspectorOrder(0.9f)]
		public bool sendMoveFinishedEvent;

		[InspectorTooltip("Тип и параметры анимирования перемещения объектов")]
		[InspectorMargin(18)]
		[InspectorOrder(1)]
		[InspectorComment(CommentType.None,"Закон перемещения объектов")]
		public MovingData moving;

		[InspectorTooltip("Объекты для тапа")]
		[InspectorOrder(2)]
		[InspectorComment(CommentType.None, "Объекты для тапа")]
		[InspectorMargin(18)]
		public TapData tapObjects;								//ссылки на объекты, на которые будем тапать для взаимодействия

		[InspectorTooltip("Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
		[InspectorOrder(3), InspectorMargin(18)]
		[InspectorComment(CommentType.Info,"Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
		public GameObject[] tkIgnoreBounds;

		/*
		 * Дополнения для playmaker скрипта
		 */
		[InspectorName("PMTapEventPatern")]
		[InspectorTooltip("playMakerTapEventPatern")]
		[InspectorOrder(0.2f), InspectorShowIf("usingPlayMaker")]
		public string playMakerTapEventPatern = "UI_SP_TAP_ACTIVE_OBJECT_";			//Playmaker событие отпралвяемое на тап по активному объекту: playMakerTapEventPatern + i
		/// <summary>
		/// The signed count is appended as text, so a one-item move left produces the pattern
		/// followed by "-1".
		/// </summary>
		[InspectorName("PMMoveItemsEventPatern")]
		[InspectorTooltip("playMakerMoveItemsEventPatern")]
		[InspectorOrder(0.3f), InspectorShowIf("usingPlayMaker")]
		public string playMakerMoveItemsEventPatern = "UI_SP_MoveItems_";			//Playmaker событие отпралвяемое при перемещении элементов: playMakerMoveItemsEventPatern + countItem

        /// <summary>
        /// Shown only when sendMoveFinishedEventPM is true, that is, when the finished event is
        /// enabled.
        /// </summary>
        [InspectorTooltip("playMakerMoveFinishedEvent")]
        [InspectorName("PMMoveFinishedEvent")]
        [InspectorOrder(0.4f), InspectorShowIf("sendMoveFinishedEventPM")]
		public string playMakerMoveFinishedEvent = "UI_SP_MoveFinished";		//Playmaker событие отпралвяемое после окончания перемещения

        /// <summary>
        /// Compared with the absolute deltaTranslation.x of a finished pan; beyond it, a drag with
        /// no counted swipe still advances one item.
        /// </summary>
        [InspectorMargin(8)]
        [InspectorOrder(4)]
		[InspectorComment(CommentType.Info, "Чувствительность PanTouchKit к короткому толканию для перемещения одного элемента")]
		public float thresholdShortPush = 12f;						//Расстояние в пикселях
        /// <summary>
        /// Multiplies the swipe velocity before dividing by the full item width; velocity 3000 with
        /// 0.5 and a 640 step gives round(2.34) = 2 items.
        /// </summary>
        [InspectorMargin(12)]
        [InspectorOrder(4.1f)]
        [InspectorComment(CommentType.Info, "Коэф-нт замедления скорости swipe TouchKit")]
        public float scaleSwipeVelocity = 0.5f;

        /// <summary>
        /// A swipe counts only if the pan ends within this many seconds of the swipe being
        /// recognized.
        /// </summary>
        [InspectorComment(CommentType.None,"Макс. время для swipe который будет обрабатыватся")]
        [InspectorOrder(4.2f)]
        public float timeSwipeReaction = 0.25f;

        /// <summary>
        /// The long-press recognizer is created only when this exceeds 0.35 s; smaller values
        /// disable long-press scrolling.
        /// </summary>
        [InspectorMargin(12)]
        [InspectorOrder(4.3f)]
        [InspectorComment(CommentType.Info, "Время через которое срабатывает LongTap (пролистывание при зажатом контроле)")]
        public float durationLongTap = 0.5f;

        /// <summary>
        /// Multiplies the pixel-to-unit factor in the long-press glide speed.
        /// </summary>
        [InspectorOrder(4.4f)]
        [InspectorComment(CommentType.None,"Коэф-нт скорости движения при LongTap для TouchKit")]
        public float scaleLongTapVelocity = 2f;
        

        /// <summary>
        /// When false, appState.lockWidgets no longer blocks scrolling; the other lock conditions
        /// still apply.
        /// </summary>
        [InspectorMargin(10)]
        [InspectorComment(CommentType.Info, "Обрабатывать состояние флага appState.lockWidgets")]
        [InspectorOrder(5)]
        public bool detectLockWidgets = true;

        /// <summary>
        /// Added to the per-aspect distance to give _itemWFull, the step every snap position is a
        /// multiple of.
        /// </summary>
        [InspectorMargin(12)]
        [InspectorOrder(6)]
        [InspectorComment(CommentType.Warning, "Ширина элемента в ленте scroll")]
        public float itemWidth = 600;


        //----
        [SerializeField, HideInInspector]
        Dictionary<MageAppAspectRatio, float> _itemDistanceByAspect;
        /// <summary>
        /// Seed value for the AspectOthers entry that the getter inserts when that key is missing.
        /// </summary>
        float _itemDistance = 0;
        //----
        [InspectorMargin(18)]
        [InspectorOrder(6.1f)]
        [InspectorComment(CommentType.Info, "Расстояние между элементами в ленте")]
        [ShowInInspector]
        [InspectorTooltip("Расстояние между элементами в ленте")]
        public Dictionary<MageAppAspectRatio, float> ItemDistanceByAspect
        {
            // Lazily creates the dictionary and guarantees an AspectOthers key, so the fallback
            // lookup in Start cannot miss.
            get
            {
                if (_itemDistanceByAspect == null)
                {
                    _itemDistanceByAspect = new Dictionary<MageAppAspectRatio, float>();
                }
                if (!_itemDistanceByAspect.ContainsKey(MageAppAspectRatio.AspectOthers))
                {
                    _itemDistanceByAspect.Add(MageAppAspectRatio.AspectOthers, _itemDistance);
                }
                return _itemDistanceByAspect;
            }
            set { _itemDistanceByAspect = value; }
        }
        //----
        bool sendMoveFinishedEventPM { get { return sendMoveFinishedEvent && usingPlayMaker; } }
		
	}

	#endregion

	#region Переменные
	/// <summary>
	/// Used to cast screen touches into rays against the tap and ignore colliders; Start falls back
	/// to Camera.main when it is unassigned.
	/// </summary>
	[Tooltip("Камера для расчетов позиций")]
	public Camera workCamera;		//Камера для определения колайдера
	private AppState _appState;

	/// <summary>
	/// Quarter-turn constant used by the Sine easing.
	/// </summary>
	private const float PI05 = Mathf.PI / 2;

	[Header("Параметры HScroll:")]
	public HScrollSettings settings;

	/// <summary>
	/// Easing chosen in Start from settings.moving.type; _AsyncMove uses it when no other function
	/// is passed.
	/// </summary>
	private System.Func<Vector3, Vector3, float, Vector3> _Fmoving;
	/// <summary>
	/// _itemWFull is the spacing of snap positions: item k sits at x = k*_itemWFull.
	/// </summary>
	private float _itemDistance, _itemWFull;

	/// <summary>
	/// Start resets the transform here, so item 0 is at x = 0.
	/// </summary>
	Vector3 _zeroPosition = Vector3.zero;			//Позиция скроллера по умолчанию
	/// <summary>
	/// Ray length; Start adds the camera's far clip plane, so 1000 plus a far plane of 1000 gives
	/// 2000.
	/// </summary>
	float _colliderDistance = 1000f;
	TKTapRecognizer _tapRecognizer;					//наблюдатель за тапом
	TKSwipeRecognizer _swipeRecognizer;				//наблюдатель за свайпом по скролеру
	TKPanRecognizer _panRecognizer;					//наблюдатель за панорамированием
	TKLongPressRecognizer _longPressRecognizer;		//наблюдатель для пролистывания при долгом удержании
	List<Collider> _tkIgnoreBoundsCollider = new List<Collider>();			//Коллайдеры ограничивающих объектов для TouchKit
	List<Collider> _tapLeftCollider = new List<Collider>();				//Коллайдер для Tap Left
	List<Collider> _tapCenterCollider = new List<Collider>();				//Коллайдер для Tap Center
	List<Collider> _tapRightCollider = new List<Collider>();				//Коллайдер для Tap Right
	/// <summary>
	/// _tapLock feeds lockScroll, and the others block new moves; MoveItems and the item coroutines
	/// set them together, and the coroutines and OnDisable clear them.
	/// </summary>
	bool _tapLock = false;							//Блокировка тапа
	bool _moveItems = false;						//Для совпадения tap и MoveItems
	bool _itemMoving = false;						//Флаг перемещения ленты
	bool _smoothMoving = false;						//Флаг перемещения между двумя пунктами
	bool _longTapMoving = false;					//Пролистывание при удержании
	
	/// <summary>
	/// Scratch vector reused by the pan handlers for read-modify-write of localPosition.
	/// </summary>
	Vector3 _v_cached = Vector3.zero;
	#endregion

	/// <summary>
	/// Проверяет попадает ли тап в область для игнорирования
	/// </summary>
	/// <returns><c>true</c>, если тап в область - игнорируется, иначе <c>false</c>.</returns>
	/// <param name="touchLocation">Касание</param>
	bool TouchInLockArea(Vector2 touchLocation) {
		// Copies the 2D touch into a reused Vector3 with z left at 0 for ScreenPointToRay.
		__touchLocation.x = touchLocation.x;
		__touchLocation.y = touchLocation.y;
		RaycastHit hit;
		Ray r = workCamera.ScreenPointToRay(__touchLocation);
		// Any one ignore collider hit by the ray makes the drag frame ignored.
		for (int i = 0; i < _tkIgnoreBoundsCollider.Count; i++)
			if (_tkIgnoreBoundsCollider[i].Raycast(r, out hit, _colliderDistance))
				return true;
		return false;
	}

	Vector3 __touchLocation = Vector3.zero;
	/// <summary>
	/// TouchKit keeps recognizers globally, so each one is removed and nulled before new ones are
	/// made and when the object is destroyed.
	/// </summary>
	void RemoveRecognizers() {
		if (_tapRecognizer != null) { TouchKit.removeGestureRecognizer(_tapRecognizer); _tapRecognizer = null; }
		if (_panRecognizer != null) { TouchKit.removeGestureRecognizer(_panRecognizer); _panRecognizer = null; }
		if (_swipeRecognizer != null) { TouchKit.removeGestureRecognizer(_swipeRecognizer); _swipeRecognizer = null; }
		if (_longPressRecognizer != null) { TouchKit.removeGestureRecognizer(_longPressRecognizer); _longPressRecognizer = null; }
	}

	/// <summary>
	/// Builds and registers all gesture handlers; swipeStartTime and swipeVelocity are locals
	/// captured by several lambdas, so the swipe handler hands its speed to the pan-complete
	/// handler through them.
	/// </summary>
	void PrepareUIWidgets() {
		RemoveRecognizers();
		float swipeStartTime = Time.time;
		// Screen-to-unit factor read once here; later changes in TouchKit are not seen by the pan
		// handler.
		float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x;
		float swipeVelocity = 0;

		//---- Tap recognizer
		_tapRecognizer = new TKTapRecognizer(1, 5);
		// A tap clears any pending swipe speed, so it cannot be counted by a later pan completion.
		_tapRecognizer.gestureRecognizedEvent += (r) => {
			swipeVelocity = 0;
			Vector2 pos = r.touchLocation();
			OnTap(new Vector3(pos.x, pos.y, 0));
		};

		//---- Swipe recognizer
		_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 7, 6);
		// Stores a signed speed (negative for a left swipe) and its time, but only for recognized
		// swipes while scrolling is unlocked.
		_swipeRecognizer.gestureRecognizedEvent += (r) => {
			swipeVelocity = 0;
			if (lockScroll) return;
			if (r.state == TKGestureRecognizerState.Recognized) {
				swipeVelocity = r.swipeVelocity;
				swipeStartTime = Time.time;
				if (r.completedSwipeDirection == TKSwipeDirection.Left)
					swipeVelocity = -swipeVelocity;
			}
		};

		//---- Pan recognizer
		_panRecognizer = new TKPanRecognizer(0.5f);
        // The pan may start anywhere on screen; ignore zones are filtered per frame instead.
        _panRecognizer.boundaryFrame = new TKRect(0, 0, Screen.width, Screen.height);
		// Follows the finger: each recognized frame adds the converted deltaTranslation.x to x.
		_panRecognizer.gestureRecognizedEvent += r => {
			if (lockScroll || TouchInLockArea(r.touchLocation())) return;
			// Clearing this stops a running AsyncMoveBetweenPoints at its next frame, so the drag
			// takes over without a fight.
			_smoothMoving = false;	//принудительная остановка
			_v_cached = transform.localPosition;
			_v_cached.x += velocity*r.deltaTranslation.x;
			transform.localPosition = _v_cached;
		};
		// On release, decides how many items to advance and eases to the snapped position.
		_panRecognizer.gestureCompleteEvent += r => {
			// While another move runs or scrolling is locked, the release is ignored and the
			// transform stays where the drag left it.
			if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf) {
				swipeVelocity = 0;
				return;
			}

			_v_cached = transform.localPosition;

			//------ Вычисляем количество перемещаемых элементов
			int countItem = 0;
			// A swipe older than timeSwipeReaction is ignored, leaving countItem at 0.
			float deltaTime = Time.time - swipeStartTime;
			if (deltaTime <= settings.timeSwipeReaction)
				countItem = Mathf.RoundToInt(settings.scaleSwipeVelocity*swipeVelocity/_itemWFull);
			
			swipeVelocity = 0;

			// Without a counted swipe, a drag longer than thresholdShortPush advances one item in
			// the drag's sign; 0 or a shorter drag snaps back to the nearest item.
			if (countItem == 0 && Mathf.Abs(r.deltaTranslation.x) > settings.thresholdShortPush)
				countItem = (r.deltaTranslation.x >= 0) ? 1 : -1;

			// Duration grows by stepTime per item, e.g. 2 items with defaults take 0.6 s.
			float timeMove = Mathf.Clamp(settings.moving.minTime + settings.moving.stepTime * Mathf.Abs(countItem), settings.moving.minTime, settings.moving.maxTime);
			//------ Рассчитываем новую координату, делаем перемещение
			_v_cached.x = (CurrentItemByPos(_v_cached.x) + countItem) * _itemWFull;
			// Set before StartCoroutine because AsyncMoveBetweenPoints exits at once when this is
			// false.
			_smoothMoving = true;
			StartCoroutine(AsyncMoveBetweenPoints(transform.localPosition, _v_cached, timeMove));
		};

		//---- LongTap recognizer
		if (settings.durationLongTap > 0.35f) {
			_longPressRecognizer = new TKLongPressRecognizer(settings.durationLongTap, 2);
			_longPressRecognizer.gestureRecognizedEvent += (r) => {
				// Ignores repeat recognition while a long-press glide is active; the flag is also
				// the loop condition of AsyncMoveLongTapItems.
				if (_longTapMoving) return;
				_longTapMoving = true;
				Vector2 pos = r.touchLocation();
				OnLongTap(new Vector3(pos.x, pos.y, 0));
			};
			// Clearing the flag ends the glide loop, which then snaps to an item.
			_longPressRecognizer.gestureCompleteEvent += r => {
				_longTapMoving = false;
			};
		} else { _longPressRecognizer = null; }
		
		//---- Register recognizers
		TouchKit.addGestureRecognizer(_panRecognizer);
		TouchKit.addGestureRecognizer(_swipeRecognizer);
		TouchKit.addGestureRecognizer(_tapRecognizer);
		if (_longPressRecognizer != null) TouchKit.addGestureRecognizer(_longPressRecognizer);
	}

	/// <summary>
	/// Rounds |x| to whole steps and restores the sign: x = -1000 with a 640 step gives
	/// round(1.5625) = 2, so item -2.
	/// </summary>
	public int CurrentItemByPos(float x) {
		return (int)Mathf.Round(Mathf.Abs(x) / _itemWFull) * (int)Mathf.Sign(x);
	}

	/// <summary>
	/// True if any lock holds: an item move in progress, a UI or dummy view shown, widget lock
	/// (when detectLockWidgets), a button touch in process, or an inactive GameObject.
	/// </summary>
	bool lockScroll {
		get {
			return _tapLock || _appState.IsShowUIView || _appState.IsShowDummyView || (settings.detectLockWidgets && _appState.lockWidgets)
				|| ButtonWidget.countTouchInProcess > 0 || !gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Проверяет тап по колайдеру для скроллинг
	/// </summary>
	/// <returns>-1 - left, 0 - center, 1 - right</returns>
	/// <param name="mousePos">Mouse position.</param>
	int DetectDirMove(Vector3 mousePos) {
		// Left colliders are tested first, so a point over both a left and a right collider counts
		// as -1; no hit returns 0.
		RaycastHit hit;
		for (int i = 0; i < _tapLeftCollider.Count; i++)
			if (_tapLeftCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
				return -1;
		for (int i = 0; i < _tapRightCollider.Count; i++)
			if (_tapRightCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
				return 1;
		return 0;
	}

	/// <summary>
	/// Перемещает элементы без тача
	/// </summary>
	/// <param name="countItem">Количество смещаемых объектов</param>
	/// <param name="timeInSecond">Время в секундах</param>
	public void MoveItems(int countItem, float timeInSecond = 0.5f, int moveType = 0) {
		// Refuses while any eased move or item move runs, for 0 items, or when inactive.
		if (_smoothMoving || _moveItems || countItem == 0 || !gameObject.activeSelf) return;

		// Locks taps and marks an item move before the coroutine starts, so gesture handlers
		// ignore input for its whole run.
		_tapLock = true;
		_itemMoving = true;
		Vector3 v = transform.localPosition;
		// moveType 0 snaps from the nearest item, any other value offsets the raw x: x = -700,
		// step 640, countItem 1 gives 0 in the first case and -60 in the second.
		v.x = moveType == 0 ? _itemWFull * (CurrentItemByPos(v.x) + countItem) : v.x + _itemWFull * countItem;

		_moveItems = true;
		_smoothMoving = true;

		//Шлем мессенджер уведомления
		if (Messenger.eventTable.ContainsKey("mg_uiSPTapNavItem"))
			Messenger.Broadcast("mg_uiSPTapNavItem",
									CurrentItemByPos(transform.localPosition.x),
									countItem);

		// Starts from the current position, not the target of any earlier move.
		StartCoroutine(AsyncMoveItem(transform.localPosition, v, timeInSecond));
		PlayMakerFSM.BroadcastEvent(settings.playMakerMoveItemsEventPatern + countItem);
	}

	/// <summary>
	/// Для определения зажатия контрола
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	void OnLongTap(Vector3 mousePos) {
		// Starts a glide only from a side collider and only when nothing else moves and scrolling
		// is unlocked.
		if (_itemMoving || _smoothMoving || !gameObject.activeSelf) return;
		if (lockScroll) return;
		int dirMove = DetectDirMove(mousePos);
		if (dirMove != 0) {
			// The direction is passed as the per-cycle item count, so a glide always advances in
			// steps of one.
			StartCoroutine(AsyncMoveLongTapItems(dirMove, settings.moving.minTime));
		}
	}

	/// <summary>
	/// Обработка тапа по колайдерам
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	void OnTap(Vector3 mousePos) {
		// The same moving and locking guards as OnLongTap apply before any raycast.
		if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf) return;
		// Returns only when all three tap arrays are null; empty arrays pass and simply find no
		// hit.
		if (settings.tapObjects.tapCenter == null && settings.tapObjects.tapLeft == null && settings.tapObjects.tapRight == null) return;

		// Активный
		RaycastHit hit;
		// Centre hits win over side hits, and the first centre collider hit ends the method.
		for (int i = 0; i < _tapCenterCollider.Count; i++)
			if (_tapCenterCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance)) {
				// The suffix is the index in the collected collider list, which skips objects
				// without a Collider, so it can differ from the tapCenter array index.
				PlayMakerFSM.BroadcastEvent(settings.playMakerTapEventPatern + i.ToString());
				//Шлем мессенджер уведомления
				if (Messenger.eventTable.ContainsKey("mg_uiSPTapActiveItem"))
					Messenger.Broadcast("mg_uiSPTapActiveItem",
									CurrentItemByPos(transform.localPosition.x),
									i);
				return;
			}
		
		// Скроллинг
		int dirMove = DetectDirMove(mousePos);
		if (dirMove != 0) {
			// A side tap moves one item over minTime, snapping from the nearest item.
			MoveItems(dirMove, settings.moving.minTime, 0);
		}
	}

	#region Перемещения screen container'a
	/// <summary>
	/// Every Moving* method returns start + move*progress, where progress runs from 0 at time 0 to
	/// 1 at time 1, except the Sin law.
	/// </summary>
	float _Pow(float t) { return Mathf.Pow(t, settings.moving.power); }
	Vector3 MovingPow(Vector3 start, Vector3 move, float time) {
		return move * _Pow(time) + start;
	}

	/// <summary>
	/// Mirrors the power curve around the midpoint; t = 0.5 gives exactly 0.5 for any exponent.
	/// </summary>
	Vector3 MovingPowInOut(Vector3 start, Vector3 move, float time) {
		float moveValue = time<0.5f?0.5f*_Pow(2*time):1-0.5f*_Pow(2*(1-time));
		return move * moveValue + start;
	}

	float _Sin(float t) {
		return settings.moving.amplitude * Mathf.Sin (t * Mathf.PI);
	}
	/// <summary>
	/// Returns to start at t = 1; the target is reached only by the final UpdateScrollBox(end) in
	/// _AsyncMove.
	/// </summary>
	Vector3 MovingSin(Vector3 start, Vector3 move, float time) {
		return move * _Sin(time) + start;
	}

	/// <summary>
	/// _Back(0) = 0 and _Back(1) = 1, but it dips below 0 in between, producing the pull-back.
	/// </summary>
	float _Back(float t) {
		float s = settings.moving.backCoef;
		return t * t * ((s + 1) * t - s);
	}
	Vector3 MovingBackIn(Vector3 start, Vector3 move, float time) {
		return move * _Back (time) + start;
	}
	/// <summary>
	/// The out variant mirrors BackIn, so progress rises above 1 before settling, which _AsyncMove
	/// catches as passing the end.
	/// </summary>
	Vector3 MovingBackOut(Vector3 start, Vector3 move, float time) {
		return move * (1 - _Back(1-time)) + start;
	}
	Vector3 MovingBackInOut(Vector3 start, Vector3 move, float time) {
		float moveValue = time < 0.5f ? 0.5f * _Back(2 * time) : 1 - 0.5f * _Back(2 * (1 - time));
		return move * moveValue + start;
	}

	/// <summary>
	/// Equals 1 - sqrt(1 - t*t); t = 0.6 gives 0.2, and the Min keeps Acos in range once t passes
	/// 1.
	/// </summary>
	float _Circ(float t) { return 1-Mathf.Sin(Mathf.Acos(Mathf.Min(t, 1))); }
	Vector3 MovingCircIn(Vector3 start, Vector3 move, float time) {
		return move * _Circ (time) + start;
	}
	Vector3 MovingCircOut(Vector3 start, Vector3 move, float time) {
		return move * (1 - _Circ(1 - time)) + start;
	}
	Vector3 MovingCircInOut(Vector3 start, Vector3 move, float time) {
		float moveValue = time < 0.5f ? 0.5f * _Circ(2 * time) : 1 - 0.5f * _Circ(2 * (1 - time));
		return move * moveValue + start;
	}

	/// <summary>
	/// Equals 1 - cos(t*PI/2): 0 at t = 0 and 1 at t = 1.
	/// </summary>
	float _Sine(float t) { return 1 - Mathf.Sin((1 - t) * PI05); }
	Vector3 MovingSineIn(Vector3 start, Vector3 move, float time) {
		return move * _Sine (time) + start;
	}
	Vector3 MovingSineOut(Vector3 start, Vector3 move, float time) {
		return move * (1 - _Sine(1 - time)) + start;
	}
	Vector3 MovingSineInOut(Vector3 start, Vector3 move, float time) {
		float moveValue = time < 0.5f ? 0.5f * _Sine(2 * time) : 1 - 0.5f * _Sine(2 * (1 - time));
		return move * moveValue + start;
	}

	/// <summary>
	/// Linear progress.
	/// </summary>
	Vector3 MovingForLongTap(Vector3 start, Vector3 move, float time) {
		return move * time + start;
	}
	/// <summary>
	/// Quadratic ease-out: t = 0.5 gives 0.75; used for the final snap after a long-press glide.
	/// </summary>
	Vector3 MovingForLongTapEnd(Vector3 start, Vector3 move, float time) {
		return move * (1 - Mathf.Pow(1 - time, 2)) + start;
	}


	void UpdateScrollBox(Vector3 newPosition) {
		transform.localPosition = newPosition;
	}
	/// <summary>
	/// Drives a move frame by frame; with checkSmooth it stops as soon as _smoothMoving is cleared,
	/// otherwise it cannot be interrupted by that flag.
	/// </summary>
	IEnumerator _AsyncMove(Vector3 start, Vector3 end, float time, bool checkSmooth = true, System.Func<Vector3, Vector3, float, Vector3> Fmoving = null) {
		UpdateScrollBox(start);

		// Without an explicit function the easing picked in Start is used.
		if (Fmoving == null) Fmoving = _Fmoving;

		float t = 0;
		Vector3 move = end - start;
		// Progress per second; time is the full duration, e.g. 0.5 s gives 2 per second.
		float f = 1F / time;
		// Direction decides which side of end counts as passing it; a zero-length move takes the
		// right-hand branch and just runs out the time.
		bool left = (end.x - start.x) < 0;

		if (left) {
			while (t < 1.0f) {
				// An interrupted move ends here without the final UpdateScrollBox(end), leaving
				// the position to the drag.
				if (checkSmooth && !_smoothMoving) yield break;
				t += Time.smoothDeltaTime * f;
				Vector3 v = Fmoving(start, move, t);
				// When the eased value passes the end, the remaining gap is closed in two equal
				// half steps over two frames, e.g. from 100 to 0 via 50 and 0.
				if (v.x < end.x) {
					Vector3 deltaJump = 0.5f*(end - transform.localPosition);
					for (int i = 0; i<2; i++) {
						UpdateScrollBox(transform.localPosition + deltaJump);
						yield return null;
						if (checkSmooth && !_smoothMoving) yield break;
					}
					break;
				}
				UpdateScrollBox(v);
				yield return null;
			}
		}
		else {
			while (t < 1.0f) {
				if (checkSmooth && !_smoothMoving) yield break;
				t += Time.smoothDeltaTime * f;
				Vector3 v = Fmoving(start, move, t);
				if (v.x > end.x) {
					Vector3 deltaJump = 0.5f * (end - transform.localPosition);
					for (int i = 0; i < 2; i++) {
						UpdateScrollBox(transform.localPosition + deltaJump);
						yield return null;
						if (checkSmooth && !_smoothMoving) yield break;
					}
					break;
				}
				UpdateScrollBox(v);
				yield return null;
			}
		}

		// Lands exactly on end even when easing stopped short or never reached it.
		UpdateScrollBox(end);
	}

	/// <summary>
	/// Snap after a drag; it can be cut off by a new drag, since it uses the interruptible form.
	/// </summary>
	IEnumerator AsyncMoveBetweenPoints(Vector3 start, Vector3 end, float time) {
		// Exits without the finished event if a drag already cleared the flag before this first
		// ran.
		if (!_smoothMoving) yield break;
		IEnumerator asyncMove = _AsyncMove(start, end, time);
		while (asyncMove.MoveNext()) yield return asyncMove.Current;

		// Reached also when the inner move was cut short, so the finished event is sent in that
		// case too.
		_smoothMoving = false;
		if (settings.sendMoveFinishedEvent) {
			if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
				Messenger.Broadcast("mg_uiSPMoveFinished");
			PlayMakerFSM.BroadcastEvent(settings.playMakerMoveFinishedEvent);
		}
	}
	/// <summary>
	/// Item move from MoveItems; runs uninterruptible and releases every lock flag only at its end.
	/// </summary>
	IEnumerator AsyncMoveItem(Vector3 start, Vector3 end, float time) {
		// Clears _moveItems so later MoveItems calls are not refused.
		if (!_smoothMoving) { _moveItems = false; yield break; }

		_tapLock = true;
		_itemMoving = true;
		IEnumerator asyncMove = _AsyncMove(start, end, time, false);
		while (asyncMove.MoveNext()) yield return asyncMove.Current;

		_tapLock = false;
		_itemMoving = false;
		_moveItems = false;
		_smoothMoving = false;
		if (settings.sendMoveFinishedEvent) {
			if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
				Messenger.Broadcast("mg_uiSPMoveFinished");
			PlayMakerFSM.BroadcastEvent(settings.playMakerMoveFinishedEvent);
		}
	}

	/// <summary>
	/// Long-press glide: moves at constant speed while the press lasts, then snaps one item further
	/// in the same direction.
	/// </summary>
	IEnumerator AsyncMoveLongTapItems(int countItem, float timeInSecond) {
		if (_smoothMoving || _moveItems || countItem == 0) yield break;

		Vector3 v = transform.localPosition;
		float time = settings.moving.minTime;

		float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x * settings.scaleLongTapVelocity;
		// Units per second for one item per minTime cycle, scaled by the pixel factor and
		// scaleLongTapVelocity.
		float speed = velocity * (countItem * _itemWFull / time);
		float f = 1F / time;
		// Starting above 1 sends the first pass to the notification branch, so listeners hear of
		// the first step at once.
		float t = 2;			//для старта с начала
		// A do-while, so at least one frame passes even if the press already ended.
		do {
			if (t < 1.0f) {
				t += Time.smoothDeltaTime * f;
				v.x += speed * Time.smoothDeltaTime;
				UpdateScrollBox(v);
			}
			else {
				// Every time progress reaches 1, i.e. once per minTime, the step notifications are
				// sent again.
				t = 0;
				//Шлем мессенджер уведомления
				if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
					Messenger.Broadcast("mg_uiSPLongTapNavItem",
									CurrentItemByPos(transform.localPosition.x),
									countItem);
				PlayMakerFSM.BroadcastEvent(settings.playMakerMoveItemsEventPatern + countItem);
			}

			yield return null;

		} while (_longTapMoving);

		//------ Рассчитываем новую координату, делаем плавное перемещение до состояния ровно у объекта
		v = transform.localPosition;
		// Snaps to the item past the nearest one in the glide direction: x = -1000, step 640,
		// countItem -1 gives -1920.
		v.x = _itemWFull * (CurrentItemByPos(v.x) + countItem);
		// Both flags are set before the final move so that other moves are refused until it ends.
		_smoothMoving = true;
		_moveItems = true;
		//Шлем мессенджер уведомления
		if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
			Messenger.Broadcast("mg_uiSPLongTapNavItem",
							CurrentItemByPos(transform.localPosition.x),
							countItem);

		// Final move takes minTime plus stepTime, with the quadratic ease-out.
		StartCoroutine(AsyncLongTapMoveItem(transform.localPosition, v, time+settings.moving.stepTime, true));
		PlayMakerFSM.BroadcastEvent(settings.playMakerMoveItemsEventPatern + countItem);
	}

	/// <summary>
	/// Same flag handling as AsyncMoveItem, but with the long-press curves instead of the
	/// configured easing.
	/// </summary>
	IEnumerator AsyncLongTapMoveItem(Vector3 start, Vector3 end, float time, bool lastItem = false) {
		if (!_smoothMoving) { _moveItems = false; yield break; }
		System.Func<Vector3, Vector3, float, Vector3> Fmov = MovingForLongTap;
		if (lastItem) Fmov = MovingForLongTapEnd;

		_tapLock = true;
		_itemMoving = true;
		IEnumerator asyncMove = _AsyncMove(start, end, time, false, Fmov);
		while (asyncMove.MoveNext()) yield return asyncMove.Current;

		_tapLock = false;
		_itemMoving = false;
		_moveItems = false;
		_smoothMoving = false;
		if (settings.sendMoveFinishedEvent) {
			if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
				Messenger.Broadcast("mg_uiSPMoveFinished");
			PlayMakerFSM.BroadcastEvent(settings.playMakerMoveFinishedEvent);
		}
	}

	#endregion

	#region Методы

	/// <summary>
	/// Must run before any gesture arrives: it fills the collider lists, sets _itemWFull and
	/// _Fmoving, then registers recognizers last.
	/// </summary>
	void Start() {
		_appState = GlobalSingletonBehaviourStd<AppState>.Instance;
		//---- раздел колайдеров
		if (workCamera == null) workCamera = Camera.main;
		// Extends the ray length past the far plane so colliders anywhere the camera sees are
		// reached.
		_colliderDistance += workCamera.farClipPlane;		//Расстояние объектов коллайдера от позиции камеры
		if (settings.tkIgnoreBounds == null) settings.tkIgnoreBounds = new GameObject[0];
		// An empty array, or a single null entry, falls back to every object tagged TKIgnoreBound.
		if (settings.tkIgnoreBounds.Length < 1) settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		else if (settings.tkIgnoreBounds.Length == 1 && settings.tkIgnoreBounds[0] == null) {
			settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
		}

		Collider col;
		// Each loop keeps only objects that carry a Collider.
		if (settings.tkIgnoreBounds != null)
			for (int i=0; i<settings.tkIgnoreBounds.Length; i++) {
				col = settings.tkIgnoreBounds[i].GetComponent<Collider>();
				if(col!=null) _tkIgnoreBoundsCollider.Add(col);
			}
		
		if (settings.tapObjects.tapLeft != null)
			for (int i=0; i<settings.tapObjects.tapLeft.Length; i++) {
				col = settings.tapObjects.tapLeft[i].GetComponent<Collider>();
				if(col!=null) _tapLeftCollider.Add(col);
			}

		if (settings.tapObjects.tapCenter != null)
			for (int i=0; i<settings.tapObjects.tapCenter.Length; i++) {
				col = settings.tapObjects.tapCenter[i].GetComponent<Collider>();
				if(col!=null) _tapCenterCollider.Add(col);
			}

		if (settings.tapObjects.tapRight != null)
			for (int i=0; i<settings.tapObjects.tapRight.Length; i++) {
				col = settings.tapObjects.tapRight[i].GetComponent<Collider>();
				if(col!=null) _tapRightCollider.Add(col);
			}

		MageAppAspectRatio currentAspectRatio = GlobalSingletonBehaviourStd<AppState>.Instance.Aspect;
		// Aspects with no configured distance use the AspectOthers entry, which the getter always
		// provides.
		if (!settings.ItemDistanceByAspect.ContainsKey(currentAspectRatio)) {
			currentAspectRatio = MageAppAspectRatio.AspectOthers;
		}
		_itemDistance = settings.ItemDistanceByAspect[currentAspectRatio];
        // Must be set before any handler calls CurrentItemByPos, which divides by it.
        _itemWFull = settings.itemWidth + _itemDistance;

		transform.localPosition = _zeroPosition;
		// Chooses the easing once; changing settings.moving.type later has no effect on moves.
		switch (settings.moving.type) {
			case TypeMoving.Power: _Fmoving = MovingPow; break;
			case TypeMoving.PowerInOut: _Fmoving = MovingPowInOut; break;
			case TypeMoving.Sin: _Fmoving = MovingSin; break;
			case TypeMoving.CircIn: _Fmoving = MovingCircIn; break;
			case TypeMoving.CircOut: _Fmoving = MovingCircOut; break;
			case TypeMoving.CircInOut: _Fmoving = MovingCircInOut; break;
			case TypeMoving.SineIn: _Fmoving = MovingSineIn; break;
			case TypeMoving.SineOut: _Fmoving = MovingSineOut; break;
			case TypeMoving.SineInOut: _Fmoving = MovingSineInOut; break;
			case TypeMoving.BackIn: _Fmoving = MovingBackIn; break;
			case TypeMoving.BackOut: _Fmoving = MovingBackOut; break;
			case TypeMoving.BackInOut: _Fmoving = MovingBackInOut; break;
			default: _Fmoving = MovingPowInOut; break;
		}
		

		// Recognizers go last so their handlers find the colliders, step size and easing ready.
		PrepareUIWidgets();
	}

	/// <summary>
	/// Coroutines do not survive deactivation of the GameObject, so without this reset the flags
	/// would stay set and every later move would be refused.
	/// </summary>
	void OnDisable() {
		//прерванное перемещение не держит блокировку
		_tapLock = false;
		_itemMoving = false;
		_moveItems = false;
		_smoothMoving = false;
	}

	/// <summary>
	/// Unregisters from TouchKit so its handlers are not invoked for a destroyed component.
	/// </summary>
	void OnDestroy() {
		RemoveRecognizers();
	}

	#endregion

}
