/*
 * A debug window drawn with IMGUI. Show marks it visible and registers it with a GuiWindowHost on
 * the DebugGUI singleton's object, adding the host if there is none. The host then calls Draw on
 * each OnGUI, using the window's list index as its id. Draw enforces minWindowSize, and DrawWindow
 * draws ToolbarCallback in a horizontal row above BodyCallback in a scroll view.
 */
using UnityEngine;
using System;
using Beldero.Utils;
using DebugGUIExtension;

public class GuiWindow
{
	public string title;
	public Rect windowRect = new Rect(0, 0, 200, 200);
	public Vector2 minWindowSize = Vector2.zero;
	public Vector2 scrollPosition;
	public Color GUI_color = Color.white;
	public bool is_visible;

	public Action<GuiWindow> BodyCallback;
	public Action<GuiWindow> ToolbarCallback;

	public GuiWindow(string title = null, Action<GuiWindow> body = null)
	{
		this.title = title;
		BodyCallback = body;
	}

	public void Center()
	{
		// With Screen.width 1024 and a width of 200, x becomes 412.
		windowRect.x = (Screen.width - windowRect.width) * 0.5f;
		windowRect.y = (Screen.height - windowRect.height) * 0.5f;
	}

	public void Show()
	{
		is_visible = true;

		var debug_gui = MonoBehaviourSingleton<DebugGUI>.Instance;
		if (debug_gui == null)
		{
			return;
		}

		if (debug_gui.CenterOnShow)
		{
			Center();
		}

		var host = debug_gui.GetComponent<GuiWindowHost>();
		if (host == null)
		{
			host = debug_gui.gameObject.AddComponent<GuiWindowHost>();
		}
		host.Add(this);
	}

	public void Draw(int id)
	{
		windowRect.width = Mathf.Max(windowRect.width, minWindowSize.x);
		windowRect.height = Mathf.Max(windowRect.height, minWindowSize.y);
		// Assigning the result back keeps the position the user dragged the window to.
		windowRect = GUILayout.Window(id, windowRect, DrawWindow, title);
	}

	void DrawWindow(int id)
	{
		GUI.color = GUI_color;

		GUILayout.BeginHorizontal();
			if (ToolbarCallback != null) ToolbarCallback(this);
		GUILayout.EndHorizontal();

		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			if (BodyCallback != null) BodyCallback(this);
		GUILayout.EndScrollView();

		// The colours are reset so this window's tint does not carry over to later GUI drawing.
		GUI.color = Color.white;
		GUI.contentColor = Color.white;
		GUI.backgroundColor = Color.white;
	}
}
