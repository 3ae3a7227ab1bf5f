using UnityEngine;
using Beldero.Utils;

// The mouse that a scenario's pressbtn stage presses, and whether the player's own input is on (UserInput).
// Nothing in the project reads the emulated buttons, so they are not kept.
[MonoBehaviourSingleton(dont_destroy_on_load: true, instantiate_in_editor: false, create_if_nonexistent: true)]
public class MouseEmulator : MonoBehaviourSingleton<MouseEmulator>
{
	public bool UserInput { get; set; } = true;

	public void SetButton(int button, bool down)
	{
	}

	public void SetButtonDelta(int button, int delta)
	{
	}
}
