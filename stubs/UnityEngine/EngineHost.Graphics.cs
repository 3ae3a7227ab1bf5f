// Stand-in for the Unity engine: the host's reset of the maths and graphics state (not Unity's code).
namespace UnityEngine
{
	public static partial class EngineHost
	{
		static partial void ResetGraphics()
		{
			Random.ResetState();
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.identity;
		}
	}
}
