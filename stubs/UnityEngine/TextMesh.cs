// Stand-in for the Unity engine: TextMesh as plain state (nothing is drawn) and TextAnchor (not Unity's code).
namespace UnityEngine
{
	public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
