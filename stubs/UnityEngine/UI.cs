// Stand-in for the Unity engine: the UnityEngine.UI namespace, which src imports (Pixmap, PixelNeighborhood) without using any of its types.
namespace UnityEngine.UI
{
	// a namespace is seen from another assembly only when it holds a type
	static class NamespaceMarker { }
}
