using UnityEngine;
using Beldero.Utils;

// Emulated mouse buttons that a scenario's pressbtn stage presses, and whether the player's own input is on (UserInput).
[MonoBehaviourSingleton(dont_destroy_on_load: true, instantiate_in_editor: false, create_if_nonexistent: true)]
public class MouseEmulator : MonoBehaviourSingleton<MouseEmulator>
{
	public bool UserInput { get; set; } = true;

	bool[] buttons = new bool[3];
	int[] button_deltas = new int[3];

	public void SetButton(int button, bool down)
	{
		buttons[button] = down;
	}

	public void SetButtonDelta(int button, int delta)
	{
		button_deltas[button] = delta;
	}
}
