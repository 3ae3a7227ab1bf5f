using UnityEngine;
using Beldero.Utils;

// Keeps the SpriteGUIWidget layout up to date: a changed widget marks it dirty, and the whole tree is laid out again once.
[MonoBehaviourSingleton(dont_destroy_on_load: false, instantiate_in_editor: true, create_if_nonexistent: true)]
public class SpriteGUIController : MonoBehaviourSingleton<SpriteGUIController>
{
	public SpriteGUIWidget root_widget;

	bool dirty;

	public void SetDirty()
	{
		dirty = true;
	}

	// No widget of the project reads an emulated press: there is nothing to keep.
	public void EmulateMouseCollision(SpriteGUIWidget widget, MgUnityExtension.MouseTouch source)
	{
	}

	void LateUpdate()
	{
		if (dirty && root_widget != null)
		{
			root_widget.UpdateLayout();
			root_widget.ListenRecursive();
		}
		dirty = false;
	}
}
