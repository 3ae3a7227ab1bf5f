// Stand-in for the Unity engine: UnityEngine.SceneManagement (not Unity's code).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(sceneBuildIndex); }
	}
}
