using UnityEngine.SceneManagement;

public static class GChangeScene
{
	/// <summary>
	/// Loads strScene in place of the current scene, in the background when IsAsync; IsGC frees
	/// unused assets and memory first.
	/// </summary>
	public static void Run(string strScene, bool IsAsync = false, bool IsGC = false)
	{
		if (IsGC)
			GGC.gc();

		if (IsAsync)
			SceneManager.LoadSceneAsync(strScene);
		else
			SceneManager.LoadScene(strScene);
	}
}
