// Stand-in for the Unity engine: the UnityEngine.SceneManagement namespace, which src imports (LoockerControl) without using any of its types.
namespace UnityEngine.SceneManagement
{
	// a namespace is seen from another assembly only when it holds a type
	static class NamespaceMarker { }
}
