using UnityEngine;
using Beldero.Utils;

// Keeps the SpriteGUIWidget layout up to date: a changed widget marks it dirty, and the whole tree is laid out again once.
[MonoBehaviourSingleton(dont_destroy_on_load: false, instantiate_in_editor: true, create_if_nonexistent: true)]
public class SpriteGUIController : MonoBehaviourSingleton<SpriteGUIController>
{
	public SpriteGUIWidget root_widget;

	bool dirty;

	SpriteGUIWidget emulated_widget;
	int emulated_button;

	public void SetDirty()
	{
		dirty = true;
	}

	// The widget meets the emulated mouse (MouseEmulator): its press goes to the widget as OnMouseDownMT, then the button
	// comes up and the release goes as OnMouseUpAsButtonMT, as InputMT sends a tap.
	public void EmulateMouseCollision(SpriteGUIWidget widget, MgUnityExtension.MouseTouch source)
	{
		emulated_widget = widget;
		emulated_button = (int)source;
	}

	void LateUpdate()
	{
		if (emulated_widget != null && MouseEmulator.Instance.GetButtonDelta(emulated_button) != 0)
		{
			MouseEmulator mouse = MouseEmulator.Instance;
			bool down = mouse.GetButton(emulated_button);
			InputMT.TrySendMessage(emulated_widget.gameObject, down ? "OnMouseDownMT" : "OnMouseUpAsButtonMT");
			// the pressed button comes up the next frame
			mouse.SetButton(emulated_button, false);
			mouse.SetButtonDelta(emulated_button, down ? -1 : 0);
			if (!down)
			{
				emulated_widget = null;
			}
		}

		if (dirty && root_widget != null)
		{
			root_widget.UpdateLayout();
			root_widget.ListenRecursive();
		}
		dirty = false;
	}
}
