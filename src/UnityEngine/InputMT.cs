using UnityEngine;
using System.Collections;
using Beldero.Utils;

namespace UnityEngine {
	[MonoBehaviourSingleton(dont_destroy_on_load: true,  instantiate_in_editor: true, create_if_nonexistent: true)]
	public class InputMT : MonoBehaviourSingleton<InputMT> {
		//! Determines the status of a single mouse button.
		private struct ButtonState {
			public bool held, down, up;

			//! Reads the button state from the Input class for the specified button ID.
			/*!
			  \param button A mouse button index (0, 1, 2).
			*/
			public void Read(int button) {
				held = Input.GetMouseButton(button);
				down = Input.GetMouseButtonDown(button);
				up = Input.GetMouseButtonUp(button);
			}

			//! Simulates a single mouse button press.
			public void Press() {
				up = false;
				down = !held;
				held = true;
			}

			//! Simulates a single mouse button unpress.
			public void Unpress() {
				up = held;
				down = false;
				held = false;
			}
		}

		//! Determines how touches are considered over starter
		public enum TrackingMode {
			//! The first touch.
			Unity,
			//! A non-Unity mode: considers both press and drag events as active touches. If there are more than one such events, the choice of single tracked touch is random.
			Any,
			//! A non-Unity mode: considers only press events as active touches. If there are more than one such events, the choice of single tracked touch is random.
			First,
			//! A non-Unity mode: considers only press events as active touches, with preference of the last one over the others.
			Last,
		}

		//! Determines how new touches are allowed to start tracking 
		public enum SwitchingCondition {
			//!  Always switch as soon as there is a new available touch 
			Always,
			//! Wait until all current touches stop
			NotWhileDrag,
			//! Switch only if the new touch is on a collider
			OnCollider,
		}

		public enum RaycastPreference {
			Closest,
			Collider2D,
			Collider3D,
		}

		private static int frame_count;

		private static int last_frame = -1;
		private static bool tracking;
		private static int tracking_id = -1;
		private static GameObject prev_hit_obj; // initially null
		private static GameObject drag_obj; // initially null

		private static Vector3 _mousePosition;
		private static ButtonState _mouseButton0, _mouseButton1, _mouseButton2;
		private static int _count_held_buttons, _prev_count_held_buttons;

		void Start() {
			StartCoroutine(EndFrameCoroutine());
			trackingMode = TrackingMode.Last;
			switchingCondition = SwitchingCondition.OnCollider;
		}

		//! Determines the current tracking mode used by the starter script.
		public static TrackingMode trackingMode { get; set; }
		public static SwitchingCondition switchingCondition { get; set; }
		public static RaycastPreference raycastPreference { get; set; }

		void FixedUpdate() {
			if (this == InputMT.Instance) Refresh();
		}

		void Update() {
			if (this == InputMT.Instance) Refresh();
		}

		private IEnumerator EndFrameCoroutine() {
			while (true) {
				yield return new WaitForEndOfFrame();
				InputMT.frame_count++;
			}
		}
		
		// Collecting input and sending messages
		private static void Refresh() {
			int frame = InputMT.frame_count;
			if (frame == last_frame) return; // no need to refresh during the same frame
			if (!MouseEmulator.Instance.UserInput) return; // a scenario's pressbtn holds the mouse
			last_frame = frame;
		
			// if faking mouse
			bool use_mouse = !Input.touchSupported || !Input.multiTouchEnabled || trackingMode == TrackingMode.Unity;
			bool started_tracking_this_frame = false;

			if (use_mouse) {
				// simulate single touch
				_mousePosition = Input.mousePosition;
				_mouseButton0.Read(0);
				_mouseButton1.Read(1);
				_mouseButton2.Read(2);
				tracking = false;
				tracking_id = -1;
			}
			else {
				if (Input.touchCount == 0) {
					// no touches - release tracking
					tracking = false;
					tracking_id = -1;
				}
				else if (!tracking) {
					// mouse is not down, but we have touches
					bool found_pressed_touch = false
						        ,found_new_touch = false;
					Touch pressed_touch = default(Touch),
						  new_touch = default(Touch);
					for (int i = 0; i < Input.touchCount; ++i) {
						Touch touch = Input.GetTouch(i);
						if (touch.phase == TouchPhase.Began) {
							found_new_touch = true;
							new_touch = touch;
						}
						else if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
							if (!found_pressed_touch) {
								found_pressed_touch = true;
								pressed_touch = touch;
							}
						}
					}
					if (trackingMode == TrackingMode.Any) {
						tracking = found_pressed_touch || found_new_touch;
						if (tracking) {
							tracking_id = (found_pressed_touch ? pressed_touch : new_touch).fingerId;
						}
					}
					else {
						tracking = found_new_touch;
						if (tracking) {
							tracking_id = new_touch.fingerId;
						}
					}
				}
				else if (trackingMode == TrackingMode.Last) {
					// mouse (touch) is down, but we are in the Last mode - may change the mouse to other touch
					// And may not change it!
					if (switchingCondition != SwitchingCondition.NotWhileDrag || !drag_obj) {
						for (int i = 0; i < Input.touchCount; ++i) {
							Touch touch = Input.GetTouch(i);
							if (touch.phase == TouchPhase.Began) {
								if (switchingCondition != SwitchingCondition.OnCollider || Raycast(touch.position)) {
									tracking = true;
									tracking_id = touch.fingerId;
									started_tracking_this_frame = true;
								}
							}
						}
					}
				}

				// Emulating a mouse from a single touch if any
				if (tracking && !started_tracking_this_frame) {
					for (int i = 0; i < Input.touchCount; ++i) {
						Touch touch = Input.GetTouch(i);
						if (touch.fingerId == tracking_id) {
							// sending small changes in the mouse position
							_mousePosition = new Vector3(touch.position.x, touch.position.y, 0f);
							if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
								tracking = false;
								tracking_id = -1;
								break;
							}
						}
					}
					_mouseButton0.Press();
				}
				else {
					_mouseButton0.Unpress();
				}

				_mouseButton1.Unpress();
				_mouseButton2.Unpress();
			}

			// post the mouse button status to be checked by the public methods below
			_prev_count_held_buttons = _count_held_buttons;
			_count_held_buttons = CountHeldButtons();

			// do the raycast of mouse and touch position to determine what we hit
			GameObject obj = Raycast(InputMT.mousePosition);

			// Notify previously hit object
			if (prev_hit_obj != obj) {
				TrySendMessage(prev_hit_obj, "OnMouseExitMT");
				TrySendMessage(obj, "OnMouseEnterMT");
			}

			if (obj) {
				TrySendMessage(obj, "OnMouseOverMT");
				if (InputMT._GetMouseButtonDown()) {
					drag_obj = obj;
					TrySendMessage(drag_obj, "OnMouseDownMT");
				}
			}
			else {
				obj = null;
			}
			
			if (drag_obj) {
				if (InputMT._GetMouseButtonUp() || !InputMT._GetMouseButton()) {
					if (drag_obj == obj & !started_tracking_this_frame) {
						TrySendMessage(drag_obj, "OnMouseUpAsButtonMT");
					}
					TrySendMessage(drag_obj, "OnMouseUpMT");
					drag_obj = null;
				}
				else {
					TrySendMessage(drag_obj, "OnMouseDragMT");
				}
			}
			else {
				drag_obj = null;
			}

			prev_hit_obj = obj;
		}

		static GameObject Raycast(Vector3 screen_pos) {
			GameObject ret = null;
			
			Camera cam = FindCamera(screen_pos);
			if (cam) {
				// doing raycast 3D objects
				Ray ray = cam.ScreenPointToRay(screen_pos);
				RaycastHit hit = new RaycastHit();
				if (Physics.Raycast(ray, out hit)) {
					ret = hit.transform.gameObject;
				}
				
				// intersecting a raycast on a 2d plane
				RaycastHit2D hit2d = Physics2D.GetRayIntersection(ray);
				if (hit2d.transform) {
					if (ret == null) {
						ret = hit2d.transform.gameObject;
					}
					else {
						switch (raycastPreference) {
							case RaycastPreference.Closest:
								if (hit2d.distance < hit.distance) {
									ret = hit2d.transform.gameObject;
								}
							break;
							case RaycastPreference.Collider2D:
								ret = hit2d.transform.gameObject;
							break;
						}
					}
				}
			}

			return ret;
		}

		static Camera FindCamera(Vector3 pos) {
			float max_depth = float.NegativeInfinity;
			Camera result = null;
			foreach (Camera cam in Camera.allCameras) {
				if (cam.cameraType != CameraType.Game)
					continue;
				if (!cam.isActiveAndEnabled)
					continue;
				if (cam.targetTexture != null)
					continue;
				if (!cam.pixelRect.Contains(pos))
					continue;
				if (cam.depth > max_depth) {
					max_depth = cam.depth;
					result = cam;
				}
			}
			return result;
		}

		internal static void TrySendMessage(GameObject obj, string msg) {
			if (!obj) return;
			obj.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
			string m = "MouseMT/" + msg.Substring(7, msg.Length - 9);
			PlayMakerFSM[] fsms = obj.GetComponents<PlayMakerFSM>();
			if (fsms != null)
				for (int i = 0; i < fsms.Length; ++i)
					if (fsms[i])
						fsms[i].SendEvent(m);
		}

		static int CountHeldButtons() {
			int ret = 0;
			if (_mouseButton0.held) ret++;
			if (_mouseButton1.held) ret++;
			if (_mouseButton2.held) ret++;
			return ret;
		}

		public static Vector3 mousePosition {
			get {
				InputMT.Instance.Update();
				return _mousePosition;
			}
		}

		public static bool GetMouseButton(int button) {
			InputMT.Instance.Update();
			switch (button) {
				case 0: return _mouseButton0.held;
				case 1: return _mouseButton1.held;
				case 2: return _mouseButton2.held;
				default: return false;
			}
		}

		public static bool _GetMouseButton() {
			return _mouseButton0.held || _mouseButton1.held || _mouseButton2.held;
		}

		public static bool GetMouseButton() {
			InputMT.Instance.Update();
			return _GetMouseButton();
		}

		public static bool GetMouseButtonDown(int button) {
			InputMT.Instance.Update();
			switch (button) {
			case 0: return _mouseButton0.down;
			case 1: return _mouseButton1.down;
			case 2: return _mouseButton2.down;
			default: return false;
			}
		}

		public static bool _GetMouseButtonDown() {
			if (_prev_count_held_buttons != 0) return false;
			return _mouseButton0.down || _mouseButton1.down || _mouseButton2.down;
		}

		public static bool GetMouseButtonDown() {
			InputMT.Instance.Update();
			return _GetMouseButtonDown();
		}

		public static bool GetMouseButtonUp(int button) {
			InputMT.Instance.Update();
			switch (button) {
			case 0: return _mouseButton0.up;
			case 1: return _mouseButton1.up;
			case 2: return _mouseButton2.up;
			default: return false;
			}
		}

		public static bool _GetMouseButtonUp() {
			if (CountHeldButtons() != 0) return false;
			return _mouseButton0.up || _mouseButton1.up || _mouseButton2.up;
		}

		public static bool GetMouseButtonUp() {
			InputMT.Instance.Update();
			return _GetMouseButtonUp();
		}
	}
}
