using UnityEngine;
using System.Collections.Generic;

namespace DebugGUIExtension
{
	// Draws the shown GuiWindows of the DebugGUI it sits beside.
	public class GuiWindowHost : MonoBehaviour
	{
		List<GuiWindow> windows = new List<GuiWindow>();

		public void Add(GuiWindow wnd)
		{
			if (!windows.Contains(wnd))
			{
				windows.Add(wnd);
			}
		}

		void OnGUI()
		{
			var debug_gui = GetComponent<DebugGUI>();
			if (debug_gui == null || !debug_gui.enabled || !debug_gui.ShowGUI)
			{
				return;
			}

			// the debug window's < and > buttons set the scale
			Matrix4x4 matrix = GUI.matrix;
			GUI.matrix = Matrix4x4.Scale(new Vector3(DebugGUI.GUIScaleFactor, DebugGUI.GUIScaleFactor, 1f));
			for (int i = 0; i < windows.Count; i++)
			{
				if (windows[i].is_visible)
				{
					windows[i].Draw(i);
				}
			}
			GUI.matrix = matrix;
		}
	}
}
