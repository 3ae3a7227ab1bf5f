using UnityEngine;
using Beldero.Utils;

// Keeps the SpriteGUIWidget layout up to date: a changed widget marks it dirty, and the whole tree is laid out again once.
[MonoBehaviourSingleton(dont_destroy_on_load: false, instantiate_in_editor: true, create_if_nonexistent: true)]
public class SpriteGUIController : MonoBehaviourSingleton<SpriteGUIController>
{
	public SpriteGUIWidget root_widget;

	SpriteGUIWidget emulated_widget;
	MgUnityExtension.MouseTouch emulated_source;

	bool dirty;

	public void SetDirty()
	{
		dirty = true;
	}

	public void EmulateMouseCollision(SpriteGUIWidget widget, MgUnityExtension.MouseTouch source)
	{
		emulated_widget = widget;
		emulated_source = source;
	}

	void LateUpdate()
	{
		emulated_widget = null;

		if (dirty && root_widget != null)
		{
			root_widget.UpdateLayout();
			root_widget.ListenRecursive();
		}
		dirty = false;
	}
}
