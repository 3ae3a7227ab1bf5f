// Stand-in for the Unity engine: the host's handles on audio, animation and IMGUI (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal static readonly List<string> pressedGui = new List<string>();

		// Texts of the IMGUI labels, buttons and window titles drawn lately (the newest last).
		public static readonly List<string> GuiLabels = new List<string>();

		// The player presses the IMGUI button or toggle with this label the next time it is drawn.
		public static void PressGui(string label)
		{
			pressedGui.Add(label);
		}

		internal static void Drawn(string text)
		{
			if (GuiLabels.Count >= 1000) GuiLabels.RemoveRange(0, 500);
			GuiLabels.Add(text);
		}

		public static AudioClip MakeAudioClip(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}

		public static AnimationClip MakeAnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			return new AnimationClip { name = name, length = length, wrapMode = wrapMode };
		}

		// A state of the animator's controller, playing the clip: scene data, as the controller is in Unity.
		public static void AddAnimatorState(Animator animator, string name, AnimationClip clip)
		{
			animator.states.Add((name, clip));
		}

		static partial void ResetGui()
		{
			pressedGui.Clear();
			GuiLabels.Clear();
			GUI.defaultSkin = null;
			GUI.color = Color.white;
			GUI.contentColor = Color.white;
			GUI.backgroundColor = Color.white;
		}
	}
}
