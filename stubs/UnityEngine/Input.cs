// Stand-in for the Unity engine: Input, Touch, TouchPhase and KeyCode, fed by the host through EngineHost (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// A press of the host is a finger on the touch screen, which Android's player also reports as mouse button 0.
	// Down and Up are true during exactly one frame; the host's steps are applied one per frame.
	public static class Input
	{
		static int _frame, _resetFrame = -1;
		static Vector3 _mouse;
		static readonly bool[] _held = new bool[3];
		static readonly int[] _down = new int[3], _up = new int[3];
		static readonly Dictionary<KeyCode, int> _keyUp = new Dictionary<KeyCode, int>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static readonly List<Touch> _touches = new List<Touch>();
		static readonly Queue<Action> _steps = new Queue<Action>();

		static Input() { Reset(); }

		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 acceleration { get; internal set; }
		public static Vector3 mousePosition { get { return _mouse; } }

		public static int touchCount { get { return _touches.Count; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		static bool Live { get { return _resetFrame != _frame; } }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && _held[button] && Live; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && _down[button] == _frame && Live; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && _up[button] == _frame && Live; }

		public static bool GetKeyUp(KeyCode key) { int f; return _keyUp.TryGetValue(key, out f) && f == _frame && Live; }

		// buttons and keys read as released for the rest of this frame
		public static void ResetInputAxes() { _resetFrame = _frame; }

		internal static void Enqueue(Action step) { _steps.Enqueue(step); }

		// called by the engine at the start of every frame
		internal static void BeginFrame()
		{
			_frame++;
			for (int i = _touches.Count - 1; i >= 0; i--)
			{
				Touch t = _touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { _touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				_touches[i] = t;
			}
			if (_steps.Count > 0) _steps.Dequeue()();
		}

		internal static void Press(Vector2 p)
		{
			_mouse = new Vector3(p.x, p.y, 0f);
			_held[0] = true;
			_down[0] = _frame;
			_touches.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began });
		}

		internal static void MoveTo(Vector2 p)
		{
			_mouse = new Vector3(p.x, p.y, 0f);
			SetTouch(p, TouchPhase.Moved);
		}

		internal static void Release(Vector2 p)
		{
			_mouse = new Vector3(p.x, p.y, 0f);
			if (_held[0]) { _held[0] = false; _up[0] = _frame; }
			SetTouch(p, TouchPhase.Ended);
		}

		static void SetTouch(Vector2 p, TouchPhase phase)
		{
			for (int i = 0; i < _touches.Count; i++)
			{
				Touch t = _touches[i];
				t.position = p;
				t.phase = phase;
				_touches[i] = t;
			}
		}

		internal static void Key(KeyCode key, bool down)
		{
			if (down) _keys.Add(key);
			else if (_keys.Remove(key)) _keyUp[key] = _frame;
		}

		internal static void Reset()
		{
			_frame = 0; _resetFrame = -1;
			_mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) { _held[i] = false; _down[i] = _up[i] = -1; }
			_keyUp.Clear(); _keys.Clear(); _touches.Clear(); _steps.Clear();
			multiTouchEnabled = true;
			acceleration = Vector3.zero;
		}
	}
}
