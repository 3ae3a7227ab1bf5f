/*
 * Provides an in-game debug overlay: a hidden main window opened by a click gesture, a log viewer,
 * and an info box. While enabled, every Unity log message is appended to a static linked list,
 * tagged with the one-shot LogTag. Update keeps a frame-rate estimate and watches for three
 * clicks: away, then back near the first point. The nested windows each hold a back reference to
 * this instance, set in InitWindows, and reach the others through it. The scale, frame-rate and
 * filter settings are static, so they are shared by all instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Beldero.Utils;

public class DebugGUI : MonoBehaviourSingleton<DebugGUI>
{
	/// <summary>
	/// A one-shot tag: HandleLog attaches it to the next captured message and then clears it,
	/// whether or not capture is enabled.
	/// </summary>
	public static string LogTag = null;

	float lastTimeClick;

	public MainDebugWindow wndMain;
	public LogsWindow wndLogs;
	public InfoboxWindow wndInfobox;

	public List<GuiWindow> extraWindows = new List<GuiWindow>();

	public bool ShowGUI = true;
	public bool StartHidden = true;
	public bool CenterOnShow = true;
	public float clickTimeWindow = 1.0f;
	public float thresholdNear = 20f;
	public float thresholdFar = 40f;

	List<Vector2> clicks = new List<Vector2>();

	public struct Log
	{
		public string logString;
		public string stackTrace;
		public LogType logType;
		public string tag;

		public Log(string logString, string stackTrace, LogType logType, string tag = null)
		{
			this.logString = logString;
			this.stackTrace = stackTrace;
			this.logType = logType;
			this.tag = tag;
		}

		public static Color32 color_error = Color.red;
		public static Color32 color_warning = Color.yellow;
		public static Color32 color_log = Color.white;
		public Color32 color
		{
			get
			{
				switch (logType)
				{
				case LogType.Assert:
				case LogType.Error:
				case LogType.Exception:
					return color_error;
				case LogType.Warning:
					return color_warning;
				case LogType.Log:
				default:
					return color_log;
				}
			}
		}

		/// <summary>
		/// Assert and Exception count as errors, matching the red colour chosen by color.
		/// </summary>
		public bool isError { get { return logType == LogType.Exception | logType == LogType.Assert | logType == LogType.Error; } }
		public bool isWarning { get { return logType == LogType.Warning; } }
		public bool isLog { get { return logType == LogType.Log; } }
	}

	public static LinkedList<Log> logs = new LinkedList<Log>();

	static void HandleLog(string logString, string stackTrace, LogType logType)
	{
		if (LoggingEnabled)
		{
			logs.AddLast(new Log(logString, stackTrace, logType, LogTag));
		}

		LogTag = null;
	}

	public static bool LoggingEnabled = true;

	/// <summary>
	/// Sends the message to the Unity log without adding it to the captured list, by turning
	/// capture off around the call. In non-debug builds nothing is logged at all.
	/// </summary>
	public static void NinjaLog(object message, UnityEngine.Object context = null)
	{
		bool wasEnabled = LoggingEnabled;
		LoggingEnabled = false;
		if (UnityEngine.Debug.isDebugBuild)
		{
			Debug.Log(message, context);
		}
		LoggingEnabled = wasEnabled;
	}

	public class MainDebugWindow : GuiWindow
	{
		public DebugGUI debug_gui;
		public MainDebugWindow()
			: base(null, null)
		{
			title = "Debug";
			windowRect = new Rect(0, 0, 200, 200);

			BodyCallback = Draw_Body;

			current_level = Application.loadedLevel;
		}

		static float current_level = 0;

		void Draw_Body(GuiWindow wnd)
		{
			GUILayout.BeginHorizontal();
				if (GUILayout.Button("<"))
				{
					// Each step is 0.125 in the exponent used by GUIScaleFactor, which changes the
					// size by a factor of about 1.09.
					gui_scale_factor -= 0.125f;
				}
				if (Mathf.Abs(Time.timeScale) > float.Epsilon)
				{
					if (GUILayout.Button("Pause"))
					{
						Time.timeScale = 0;
					}
				}
				else
				{
					if (GUILayout.Button("Resume"))
					{
						Time.timeScale = 1;
					}
				}

				if (GUILayout.Button(">"))
				{
					gui_scale_factor += 0.125f;
				}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
				DebugGUI.fps_update_delay = GUILayout.HorizontalSlider(fps_update_delay, 0f, 1f);
				GUILayout.Button(string.Format("{0,6:0.00}", fps), GUILayout.ExpandWidth(false));
			GUILayout.EndHorizontal();

			if (GUILayout.Button("Logs")) debug_gui.wndLogs.Show();
			GUILayout.Button("Scene");
			GUILayout.Button("Object");

			foreach (var xwnd in debug_gui.extraWindows)
			{
				if (GUILayout.Button(xwnd.title)) xwnd.Show();
			}

			// current_level is static, so the slider position survives a rebuilt window. It is
			// rounded to pick a level index.
			current_level = GUILayout.HorizontalSlider(current_level, 0, Application.levelCount - 1);
			int level = Mathf.RoundToInt(current_level);
			if (GUILayout.Button("Load level " + level))
			{
				Application.LoadLevel(level);
			}
		}
	}

	public class LogsWindow : GuiWindow
	{
		public DebugGUI debug_gui;
		public string filterTag;

		public LogsWindow()
			: base(null, null)
		{
			title = "Logs";
			windowRect = new Rect(0, 0, 200, 200);
			minWindowSize.x = 128;

			Center();

			BodyCallback = Draw_Body;
			ToolbarCallback = Draw_Toolbar;
		}

		static bool hide_Logs;
		static bool hide_Warnings;
		static bool hide_Errors;
		static bool use_tag_filter = true;

		/// <summary>
		/// This style is shared by the toolbar and the body, which need different alignments, so
		/// each drawer sets the alignment again before it uses the style.
		/// </summary>
		static GUIStyle btn_style;

		void InitStyles()
		{
			if (btn_style == null)
			{
				btn_style = new GUIStyle(GUI.skin.button);
				btn_style.alignment = TextAnchor.MiddleCenter;
				btn_style.margin = new RectOffset(0, 0, 0, 0);
			}
		}

		void Draw_Toolbar(GuiWindow wnd)
		{
			InitStyles();
			btn_style.alignment = TextAnchor.MiddleCenter;

			GUI.color = wnd.GUI_color;

			if (GUILayout.Button("Clear", btn_style))
			{
				logs.Clear();
			}

			GUI.color = Color.green;
			if (!use_tag_filter)
			{
				GUI.color = GUI.color.SetA(0.5f);
			}
			use_tag_filter = GUILayout.Toggle(use_tag_filter, "#", btn_style);

			GUI.color = Log.color_log;
			if (hide_Logs)
			{
				GUI.color = GUI.color.SetA(0.5f);
			}
			// The toggle shows a visible state, so the stored hide flag is the inverse of its
			// value. A hidden type is drawn at half alpha.
			hide_Logs = !GUILayout.Toggle(!hide_Logs, ".", btn_style);

			GUI.color = Log.color_warning;
			if (hide_Warnings)
			{
				GUI.color = GUI.color.SetA(0.5f);
			}
			hide_Warnings = !GUILayout.Toggle(!hide_Warnings, "?", btn_style);

			GUI.color = Log.color_error;
			if (hide_Errors)
			{
				GUI.color = GUI.color.SetA(0.5f);
			}
			hide_Errors = !GUILayout.Toggle(!hide_Errors, "!", btn_style);

			GUI.color = wnd.GUI_color;
		}

		void Draw_Body(GuiWindow wnd)
		{
			InitStyles();
			btn_style.alignment = TextAnchor.MiddleLeft;

			// The tag filter applies only when filterTag is set and the "#" toggle is on. It
			// matches exactly, so untagged (null) logs are hidden while it is active.
			bool filter_active = !string.IsNullOrEmpty(filterTag) && use_tag_filter;

			for (var node = logs.First; node != null; node = node.Next)
			{
				var log = node.Value;

				if (hide_Logs && log.isLog) continue;
				if (hide_Warnings && log.isWarning) continue;
				if (hide_Errors && log.isError) continue;
				if (filter_active && filterTag != log.tag) continue;

				GUI.contentColor = log.color;
				// A zero-alpha background makes each entry look like coloured text, yet it stays
				// clickable and opens the info box with the message and stack trace.
				GUI.backgroundColor = GUI.contentColor.SetA(0f);

				if (GUILayout.Button(log.logString, btn_style, GUILayout.ExpandWidth(false)))
				{
					debug_gui.wndInfobox.ShowContent(log.logString + "\n\n" + log.stackTrace, GUI.contentColor);
				}
			}
		}
	}

	public class InfoboxWindow : GuiWindow
	{
		public DebugGUI debug_gui;
		public string content = string.Empty;
		public Color color = Color.white;

		public InfoboxWindow()
			: base(null, null)
		{
			title = "Info";
			windowRect = new Rect(0, 0, 200, 200);

			Center();

			BodyCallback = Draw_Body;
		}

		static GUIStyle btn_style = null;

		void InitStyles()
		{
			if (btn_style == null)
			{
				btn_style = new GUIStyle(GUI.skin.button);
				btn_style.alignment = TextAnchor.MiddleCenter;
				btn_style.margin = new RectOffset(0, 0, 0, 0);
				btn_style.wordWrap = true;
			}
		}

		void Draw_Body(GuiWindow wnd)
		{
			InitStyles();

			GUI.contentColor = color;
			if (GUILayout.Button(content, btn_style, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				// A click anywhere on the content closes the box.
				wnd.is_visible = false;
			}
		}

		public void ShowContent(string content, Color color)
		{
			this.content = content.Trim();
			this.color = color;
			Show();
		}
	}

	static float gui_scale_factor = 0f;

	public static float GUIScaleFactor
	{
		get
		{
			// The clamp is written back to the field, so the "<" and ">" buttons cannot push the
			// exponent beyond -1..1.
			gui_scale_factor = Mathf.Clamp(gui_scale_factor, -1f, 1f);

			float baseFactor = 20f;

			// For example, with 40 pixels per cm the result is 40*0.5/20 = 1.0 at exponent 0, 2.0
			// at 1 and 0.5 at -1.
			float result = PlatformUtils.PixelsPerCm * 0.5f / baseFactor;

			result *= Mathf.Pow(2, gui_scale_factor);

			return result;
		}
	}

	static float fps = 0f;
	static float fps_frames = 0f;
	static float fps_last_update = 0f;
	static float fps_update_delay = 0.1f;

	void OnEnable()
	{
		InitWindows();

		Application.logMessageReceived += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	void Update()
	{
		var now = Time.realtimeSinceStartup;
		fps_frames++;
		// This counts the frames over at least fps_update_delay seconds of real time. For example,
		// 6 frames in 0.1 s gives 60.
		if (now > (fps_last_update + fps_update_delay))
		{
			fps = fps_frames / (now - fps_last_update);
			fps_last_update = now;
			fps_frames = 0;
		}

		Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		if (Input.GetMouseButtonDown(0))
		{
			// The window is measured from the previous click, so a slow click restarts the gesture
			// with only the current point.
			if (Mathf.Abs(now - lastTimeClick) > clickTimeWindow)
			{
				clicks.Clear();
			}
			clicks.Add(mousePos);
			// Only the last three clicks are kept.
			if (clicks.Count > 3) clicks.RemoveRange(0, clicks.Count - 3);

			if (clicks.Count == 3)
			{
				Vector2 step_away = clicks[1] - clicks[0];
				Vector2 step_back = clicks[0] - clicks[2];

				// The second click must land more than thresholdFar from the first, and the third
				// within thresholdNear of the first.
				if (step_away.magnitude > thresholdFar && step_back.magnitude < thresholdNear)
				{
					wndMain.Show();
				}
			}

			lastTimeClick = now;
		}
	}

	public void AddExtraWindow(GuiWindow wnd)
	{
		extraWindows.Add(wnd);
	}

	public GuiWindow FindExtraWindow(string title)
	{
		for (int i = 0; i < extraWindows.Count; i++)
		{
			if (extraWindows[i].title == title) return extraWindows[i];
		}
		return null;
	}

	public void RemoveExtraWindow(string title)
	{
		// Removes only the first window with this title.
		var wnd = FindExtraWindow(title);
		if (wnd != null)
		{
			extraWindows.Remove(wnd);
		}
	}

	public void RemoveExtraWindow(GuiWindow wnd)
	{
		try
		{
			extraWindows.Remove(wnd);
		}
		catch (System.Exception)
		{
			// nothing to do
		}
	}

	/// <summary>
	/// This runs on every OnEnable. It creates only the missing windows and wires their back
	/// reference, so existing windows and their state are kept. force_show also activates the
	/// object and shows the main window.
	/// </summary>
	public void InitWindows(bool force_show = false)
	{
		if (force_show)
		{
			gameObject.SetActive(true);
			enabled = true;
			ShowGUI = true;
			StartHidden = false;
		}

		if (wndMain == null)
		{
			wndMain = new MainDebugWindow();
			wndMain.debug_gui = this;
		}

		if (wndLogs == null)
		{
			wndLogs = new LogsWindow();
			wndLogs.debug_gui = this;
		}

		if (wndInfobox == null)
		{
			wndInfobox = new InfoboxWindow();
			wndInfobox.debug_gui = this;
		}

		if (!StartHidden) wndMain.Show();
	}
}
