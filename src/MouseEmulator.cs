using UnityEngine;
using Beldero.Utils;

// Emulated mouse buttons: a scenario presses them, and while UserInput is off the player's own input is not taken.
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
