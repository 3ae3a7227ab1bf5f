// Stand-in for the Unity engine: the host's feed of the screen, the touch screen, the keys and the tilt (not Unity's code).
namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Each press, move, release or key change is applied at the start of its own frame, in order.
		public static void Press(float x, float y) { Input.Enqueue(() => Input.Press(new Vector2(x, y))); }
		public static void Move(float x, float y) { Input.Enqueue(() => Input.MoveTo(new Vector2(x, y))); }
		public static void Release(float x, float y) { Input.Enqueue(() => Input.Release(new Vector2(x, y))); }
		public static void Click(float x, float y) { Press(x, y); Release(x, y); }

		// a press at the start, `steps` moves along the line, a release at the end
		public static void Drag(float x0, float y0, float x1, float y1, int steps)
		{
			Press(x0, y0);
			for (int i = 1; i <= steps; i++)
				Move(x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
			Release(x1, y1);
		}

		public static void KeyDown(KeyCode key) { Input.Enqueue(() => Input.Key(key, true)); }
		public static void KeyUp(KeyCode key) { Input.Enqueue(() => Input.Key(key, false)); }
		public static void Key(KeyCode key) { KeyDown(key); KeyUp(key); }

		public static void Tilt(float x, float y, float z) { Input.acceleration = new Vector3(x, y, z); }

		public static void SetScreen(int width, int height, float dpi = 132f) { Screen.Set(width, height, dpi); }

		static partial void ResetInput()
		{
			Input.Reset();
			Screen.Reset();
			Camera.onPreRender = null;
			Camera.onPostRender = null;
		}
	}
}
