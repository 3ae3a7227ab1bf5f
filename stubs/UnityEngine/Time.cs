// Stand-in for the Unity engine: frame time, advanced by EngineHost (not Unity's code).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		internal static float fixedDeltaTime = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		internal static int frameCount;

		internal static float _fixedTime;

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = smoothDeltaTime = realtimeSinceStartup = _fixedTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			// Advanced by the host's step sizes, not read from a wall clock as in Unity.
			realtimeSinceStartup += dt;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}
	}
}
