// Stand-in for the Unity engine: SceneManager, LoadSceneMode and AsyncOperation (scenes built by registered builders).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal AsyncOperation()
		{
		}

		public float progress { get; internal set; }

		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			SceneRegistry.Request(sceneName, LoadSceneMode.Single, false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return SceneRegistry.Request(sceneName, mode, true);
		}
	}
}
