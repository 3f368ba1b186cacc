// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement, loading through the same scene
// table as Application.LoadLevel.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
