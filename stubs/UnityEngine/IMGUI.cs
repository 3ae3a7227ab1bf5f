// Stand-in for the Unity engine: immediate-mode GUI that draws nothing; the host presses a control by its label (not Unity's code).
namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left; this.right = right; this.top = top; this.bottom = bottom;
		}
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public RectOffset margin = new RectOffset();
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor };
			alignment = other.alignment;
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			wordWrap = other.wordWrap;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		internal static GUISkin defaultSkin;

		public static GUISkin skin
		{
			get { return defaultSkin ?? (defaultSkin = new GUISkin()); }
		}

		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static Color backgroundColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// A control is pressed when the host pressed its label (EngineHost.PressGui); each press counts once.
		internal static bool Pressed(string label)
		{
			EngineHost.Drawn(label);
			return EngineHost.pressedGui.Remove(label);
		}
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text); }

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text) ? !value : value; }

		public static void Label(string text, params GUILayoutOption[] options) { EngineHost.Drawn(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { EngineHost.Drawn(text); }

		/// <summary>
		/// Always returns value unchanged, so the slider never moves here; Unity returns the value
		/// the user drags it to.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }

		/// <summary>
		/// Returns the position it was given, so nothing scrolls; Unity returns the position after
		/// scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		/// <summary>
		/// Calls func once and returns screenRect as given; Unity's layout window can resize to fit
		/// its contents.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			EngineHost.Drawn(text);
			func(id);
			return screenRect;
		}
	}
}
