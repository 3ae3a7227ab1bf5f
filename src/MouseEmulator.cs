using UnityEngine;
using Beldero.Utils;

// The mouse that a scenario's pressbtn stage presses, and whether the player's own input is on (UserInput; InputMT reads it).
[MonoBehaviourSingleton(dont_destroy_on_load: true, instantiate_in_editor: false, create_if_nonexistent: true)]
public class MouseEmulator : MonoBehaviourSingleton<MouseEmulator>
{
	public bool UserInput { get; set; } = true;

	bool[] buttons = new bool[3];
	int[] deltas = new int[3];

	public bool GetButton(int button)
	{
		return buttons[button];
	}

	public int GetButtonDelta(int button)
	{
		return deltas[button];
	}

	public void SetButton(int button, bool down)
	{
		buttons[button] = down;
	}

	public void SetButtonDelta(int button, int delta)
	{
		deltas[button] = delta;
	}
}
